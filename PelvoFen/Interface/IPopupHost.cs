/*
 * Host contract for showing the options for one employee within an active time study.
 */
using PelvoFen.Classes;

namespace PelvoFen.Interface
{
    public interface IPopupHost
    {
        void ShowEmployeeOptions(TimeStudyActive timeStudy, TimeStudyEmployee timeStudyEmployee);
    }
}
