/*
 * CalculateScoreboard fetches the part's ranking and this study's seconds per package, then
 * derives the gauge range and the top values from them. When a fetch returns no content, the
 * results from the last successful load stay in place. The Local...Text headings are looked up
 * again each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelvoFen.Api;
using PelvoFen.API.Requests;
using PelvoFen.Api.Requests;
using PelvoFen.Helpers;
using PelvoFen.Models;

namespace PelvoFen.Classes
{
    /// <summary>
    /// The scoreboard of a study's part: the ranked studies, this study's seconds per package,
    /// the gauge's range and whether this study beat the best.
    /// </summary>
    public class ScoreboardCalcs
    {
        private static readonly LocalizationHelper LocalizationHelper = new LocalizationHelper();

        public EditTimestudyRequest TimeStudy { get; private set; }
        public List<Scoreboard> ScoreboardList { get; private set; } = new List<Scoreboard>();
        public SecondsPerPackage SecondsPerPackage { get; private set; } = new SecondsPerPackage();

        public bool FireworksVisible { get; private set; }
        public double MinimumValue { get; private set; }
        public double MaximumValue { get; private set; }
        public double Interval { get; private set; }

        /// <summary>
        /// The best (lowest) seconds per package and the fifth best.
        /// </summary>
        public double TopMinimum { get; private set; }
        public double TopMaximum { get; private set; }

        public string LocalRankText => LocalizationHelper.LocalizationText("TimeStudyScoreboardRank");
        public string LocalEmployeeText => LocalizationHelper.LocalizationText("TimeStudyScoreboardEmployee");
        public string LocalDateText => LocalizationHelper.LocalizationText("TimeStudyScoreboardDate");
        public string LocalPackageText => LocalizationHelper.LocalizationText("TimeStudyScoreboardPackages");
        public string LocalSecondsText => LocalizationHelper.LocalizationText("TimeStudyScoreboardSeconds");

        /// <summary>
        /// Loads the scoreboard of the study's part up to its date; false when a call fails.
        /// </summary>
        public async Task<bool> CalculateScoreboard(EditTimestudyRequest timeStudy)
        {
            TimeStudy = timeStudy;
            var scores = await ApiClient.Dispatch(new GetScoreboardRequest { IntlPart = timeStudy.IntlPart, Date = timeStudy.Date });
            var seconds = await ApiClient.Dispatch(new GetSecondsPerPackageRequest { Id = timeStudy.Id });
            // Both calls finish before either is checked. On failure, TimeStudy has already been
            // replaced while the other results still come from the earlier load.
            if (scores.Content == null || seconds.Content == null)
                return false;

            // After sorting by Rank, list position matches rank position, so index 0 is rank one.
            ScoreboardList = scores.Content.OrderBy(x => x.Rank).ToList();
            SecondsPerPackage = seconds.Content;

            double yours = SecondsPerPackage.SecondsPerPkg;
            // This study's own value is included, so the gauge range always covers it.
            var all = ScoreboardList.Select(x => (double)x.SecondsPerPkg).Append(yours).ToList();
            MinimumValue = Math.Floor(all.Min());
            MaximumValue = Math.Ceiling(all.Max());
            // For example, values 12.4, 15.1 and 30.7 give a minimum of 12, a maximum of 31 and an
            // interval of ceil(19/5) = 4. Equal values give a range of 0, and the Max keeps the
            // interval at 1.
            Interval = Math.Max(1, Math.Ceiling((MaximumValue - MinimumValue) / 5));

            var others = ScoreboardList.Select(x => (double)x.SecondsPerPkg).ToList();
            TopMinimum = others.Count > 0 ? others[0] : yours;
            // This is the fifth entry, or the last entry when there are fewer than five (with
            // three entries it is others[2]). An empty board falls back to this study's value.
            TopMaximum = others.Count > 0 ? others[Math.Min(4, others.Count - 1)] : yours;
            // Fireworks show when this study ties or beats rank one. Zero or negative seconds
            // never qualify.
            FireworksVisible = yours > 0 && yours <= TopMinimum;
            return true;
        }
    }
}
