using PelvoFen.Models;
using PelvoFen.Models.Enums;

namespace PelvoFen.Classes
{
    /// <summary>
    /// Holds the enums that describe a time study's kind, its state and its break-lunch events.
    /// </summary>
    public class TimeStudyTypesAndStates
    {
        /// <summary>
        /// The values are set explicitly, so reordering the members does not change their numbers.
        /// </summary>
        public enum TimeStudyState
        {
            /// <summary>
            /// Time study has been stopped
            /// </summary>
            Stopped = 0,

            /// <summary>
            /// Time study is running
            /// </summary>
            Running = 1,

            /// <summary>
            /// Time study is in a break-lunch pause
            /// </summary>
            BLPause = 2,

            Override = 3
        }

        /// <summary>
        /// The values follow declaration order (Regular = 0, BreakLunch = 1), so reordering the
        /// members changes their numbers.
        /// </summary>
        public enum TimeStudyType
        {
            /// <summary>
            /// Regular Time Study
            /// </summary>
            Regular,

            /// <summary>
            /// Start Or End Break-Lunch
            /// </summary>
            BreakLunch
        }

        /// <summary>
        /// The values follow declaration order (Lunch = 0, Break = 1).
        /// </summary>
        public enum BLType
        {
            /// <summary>
            /// Lunch
            /// </summary>
            Lunch,

            /// <summary>
            /// Break
            /// </summary>
            Break
        }

        /// <summary>
        /// The values follow declaration order, from Nothing = 0 to Continue = 3, so new members
        /// belong at the end.
        /// </summary>
        public enum BLEvent
        {
            /// <summary>
            /// Select break-lunch type
            /// </summary>
            Nothing,
            
            /// <summary>
            /// 5 minute warning thrown
            /// Indicate Break or Lunch
            /// </summary>
            Warning,

            /// <summary>
            /// Indicate Break or Lunch again
            /// </summary>
            BLPeriod,

            /// <summary>
            /// Back to Running
            /// </summary>
            Continue
        }
    }
}
