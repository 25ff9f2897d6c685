/*
 * An ApiResult holding a list of TimestudyForReview records. TimestudyForReviewDetail, declared
 * alongside, is a separate row type with employee, date, seconds of work, and nullable start and
 * end times, so either time may be missing.
 */
using System;
using System.Collections.Generic;

namespace PelvoFen.Api.Responses
{
    public class GetTimestudiesForReviewResponse : ApiResult
    {
        public List<TimestudyForReview> Timestudies { get; set; }
    }
    public class TimestudyForReviewDetail
    {
        public int Id { get; set; }
        public int TimestudyId { get; set; }
        public DateTime Date { get; set; }
        public string Employee { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int SecondsOfWork { get; set; }
    }
}
