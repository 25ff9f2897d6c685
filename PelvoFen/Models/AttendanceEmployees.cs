/*
 * Wraps a list of attendance rows, each a full employee record plus a date. Employee mirrors a
 * user record with many loosely typed object fields. AttendanceEmployee adds only the date, so
 * each Data entry carries every Employee field as well.
 */
using System;
using System.Collections.Generic;

namespace PelvoFen.Models
{
    public class AttendanceEmployees
    {
        public List<AttendanceEmployee> Data { get; set; }
        /// <summary>
        /// Although it inherits BaseModel, its auto-properties never call OnPropertyChanged, so
        /// bound views do not see later changes to them.
        /// </summary>
        public class Employee : BaseModel
        {
            public int id { get; set; }
            public string username { get; set; }
            public string awsUserId { get; set; }
            public string password { get; set; }
            public string firstName { get; set; }
            public string lastName { get; set; }
            public bool isActive { get; set; }
            public int homeWorkcenterId { get; set; }
            public int? employeeNumber { get; set; }
            public object category { get; set; }
            public object clientId { get; set; }
            public int? supervisorId { get; set; }
            public object badgeNumber { get; set; }
            public string userId { get; set; }
            public object scheduleTemplateId { get; set; }
            public int? departmentId { get; set; }
            public object employeeStatusId { get; set; }
            public object supervisor { get; set; }
            public object schedule { get; set; }
            public object department { get; set; }
            public object employeeStatus { get; set; }
            public object employeePhotos { get; set; }
            public object userPhotos { get; set; }
        }

        /// <summary>
        /// Data holds this subclass, so each row is an Employee together with the date it applies
        /// to.
        /// </summary>
        public class AttendanceEmployee:Employee
        {
            public DateTime date { get; set; }
        }
    }
}
