// Stand-in for the back end's time-study routes: create, edit, details, lists, review, media and
// logs. Uploaded photo/video bytes are kept in memory and served at /media/{file}.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ApiServer
{
    /// <summary>A time study header (the fields of the app's EditTimestudyRequest).</summary>
    public class TimeStudy
    {
        public int Id;
        public int LineID;
        public int? ContainerId = 0;
        public string ContainerPartNo = "";
        public int? RecipeId = 0;
        public DateTime Date;
        public int NumberOfWorkers;
        public int SecondsOfWork;
        public int StatusId = 1;
        public string Notes;
        public string CreatedBy;
        public string IntlPart;
        public string AcardNumber;
        public string PONum;
        public decimal Quantity;
        public float PkgQtyProd;
        public float SecondsPerPkg;
        public int ACardHeaderId;
        public decimal Packages;
        public int WorkcenterId;
        public bool DeductLunch;
        public DateTime? StartDateTime;
        public DateTime? EndDateTime;
        public int ContainerQty;
        public bool FromOffline;
        public int WoodshopId;
    }

    /// <summary>One employee's time span on a study (EndTime == StartTime while running).</summary>
    public class Detail
    {
        public int Id;
        public int TimeStudyId;
        public int EmployeeId;
        public DateTime StartTime;
        public DateTime EndTime;
        public int? CategoryId;
        public int WorkcenterId;
        public int? WSWoodCutStatusId;
        public int? WSAssmStatusId;
        public int? WSPackStatusId;
        public int? WSCardCustStatusId;
        public bool Reviewed;
        public string ReviewNotes;
    }

    /// <summary>A photo or video linked to a study.</summary>
    public class Media
    {
        public int Id;
        public int TimeStudyId;
        public string Url;
        public string FileExtension;
        public string FileName;
        public string PublicId;
        public string Thumbnail;
    }

    /// <summary>An indirect-work option.</summary>
    public class IndirectOption
    {
        public int Id;
        public string Description;
        public string ControlKey;
    }

    /// <summary>A tablet or time-study log line.</summary>
    public class LogEntry
    {
        public int Id;
        public string Kind;
        public string TabletId;
        public int TimeStudyId;
        public string Guid;
        public DateTime Date;
        public string Description;
        public string Note;
    }

    public partial class Db
    {
        public List<TimeStudy> TimeStudies = new List<TimeStudy>();
        public List<Detail> Details = new List<Detail>();
        public List<Media> Media = new List<Media>();
        public List<IndirectOption> IndirectOptions = new List<IndirectOption>();
        public List<LogEntry> Logs = new List<LogEntry>();

        /// <summary>Uploaded media bytes by file name.</summary>
        public Dictionary<string, byte[]> MediaBlobs = new Dictionary<string, byte[]>();

        public TimeStudy StudyById(int id) => TimeStudies.FirstOrDefault(t => t.Id == id);

        public static bool IsWoodshop(int workcenterId) => WoodshopIds.Contains(workcenterId);

        void AfterLoadTimeStudies()
        {
            foreach (var ts in TimeStudies)
            {
                Recompute(ts);
            }
        }

        /// <summary>
        /// SecondsOfWork = Σ(End − Start) of the stored details, Start/EndDateTime = their span; when
        /// complete, PkgQtyProd = Packages and SecondsPerPkg = SecondsOfWork / Packages.
        /// </summary>
        public void Recompute(TimeStudy ts)
        {
            if (ts == null)
            {
                return;
            }
            var ds = Details.Where(d => d.TimeStudyId == ts.Id).ToList();
            if (ds.Count > 0)
            {
                ts.SecondsOfWork = (int)ds.Sum(d => Math.Max(0, (d.EndTime - d.StartTime).TotalSeconds));
                ts.StartDateTime = ds.Min(d => d.StartTime);
                ts.EndDateTime = ds.Max(d => d.EndTime);
            }
            if (ts.StatusId == 2)
            {
                ts.EndDateTime ??= Clock.Now;
                ts.PkgQtyProd = (float)ts.Packages;
                ts.SecondsPerPkg = SecondsPerPkg(ts);
            }
        }

        /// <summary>Σ detail seconds / Packages (0 when there are no packages).</summary>
        public float SecondsPerPkg(TimeStudy ts)
        {
            var seconds = Details.Where(d => d.TimeStudyId == ts.Id).Sum(d => Math.Max(0, (d.EndTime - d.StartTime).TotalSeconds));
            return ts.Packages == 0 ? 0 : (float)(seconds / (double)ts.Packages);
        }

        /// <summary>The full study (EditTimestudyRequest shape) with Media and Details.</summary>
        public Dictionary<string, object> StudyJson(TimeStudy ts)
        {
            return new Dictionary<string, object>
            {
                ["Id"] = ts.Id, ["LineID"] = ts.LineID, ["ContainerId"] = ts.ContainerId, ["ContainerPartNo"] = ts.ContainerPartNo ?? "",
                ["RecipeId"] = ts.RecipeId, ["Date"] = ts.Date, ["NumberOfWorkers"] = ts.NumberOfWorkers, ["SecondsOfWork"] = ts.SecondsOfWork,
                ["StatusId"] = ts.StatusId, ["Notes"] = ts.Notes, ["CreatedBy"] = ts.CreatedBy, ["IntlPart"] = ts.IntlPart,
                ["AcardNumber"] = ts.AcardNumber, ["PONum"] = ts.PONum, ["Quantity"] = ts.Quantity, ["PkgQtyProd"] = ts.PkgQtyProd,
                ["SecondsPerPkg"] = ts.SecondsPerPkg, ["ACardHeaderId"] = ts.ACardHeaderId, ["Packages"] = ts.Packages,
                ["WorkcenterId"] = ts.WorkcenterId, ["DeductLunch"] = ts.DeductLunch, ["StartDateTime"] = ts.StartDateTime,
                ["EndDateTime"] = ts.EndDateTime, ["ContainerQty"] = ts.ContainerQty, ["FromOffline"] = ts.FromOffline,
                ["WoodshopId"] = ts.WoodshopId,
                ["Media"] = Media.Where(m => m.TimeStudyId == ts.Id).ToList(),
                ["Details"] = Details.Where(d => d.TimeStudyId == ts.Id).OrderBy(d => d.StartTime).ThenBy(d => d.Id).ToList(),
            };
        }

        /// <summary>The list item (TimeStudy shape): the study plus status text, work center and woodshop stage colours.</summary>
        public Dictionary<string, object> StudyItemJson(TimeStudy ts)
        {
            var j = StudyJson(ts);
            j.Remove("Details");
            var media = Media.Where(m => m.TimeStudyId == ts.Id).ToList();
            j["Status"] = ts.StatusId switch { 2 => "Complete", 1 => "Open", _ => "New" };
            j["WorkcenterName"] = WorkCenterById(ts.WorkcenterId)?.Workcenter;
            j["IsWoodshop"] = IsWoodshop(ts.WorkcenterId);
            j["Photo"] = media.Select(m => m.Url).FirstOrDefault(u => u.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || u.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)) ?? "";
            j["WSWoodCutStatusColor"] = StageColor(ts, 36);
            j["WSCardCutStatusColor"] = StageColor(ts, 41);
            j["WSAssmStatusColor"] = StageColor(ts, 37);
            j["WSPackStatusColor"] = StageColor(ts, 38);
            return j;
        }

        /// <summary>Gray = no time at that woodshop stage, Orange = worked / assigned, Green = study complete.</summary>
        string StageColor(TimeStudy ts, int stage)
        {
            if (!IsWoodshop(ts.WorkcenterId) || !Details.Any(d => d.TimeStudyId == ts.Id && d.WorkcenterId == stage))
            {
                return "Gray";
            }
            return ts.StatusId == 2 ? "Green" : "Orange";
        }

        /// <summary>Inserts (Id 0 or unknown) or updates a detail; returns the stored row.</summary>
        public Detail Upsert(Detail d)
        {
            var stored = d.Id == 0 ? null : Details.FirstOrDefault(x => x.Id == d.Id);
            if (stored == null)
            {
                d.Id = Api.NextId(Details, x => x.Id);
                if (d.WorkcenterId == 0)
                {
                    d.WorkcenterId = StudyById(d.TimeStudyId)?.WorkcenterId ?? 0;
                }
                Details.Add(d);
                return d;
            }
            stored.TimeStudyId = d.TimeStudyId == 0 ? stored.TimeStudyId : d.TimeStudyId;
            stored.EmployeeId = d.EmployeeId;
            stored.StartTime = d.StartTime;
            stored.EndTime = d.EndTime;
            stored.CategoryId = d.CategoryId;
            stored.WorkcenterId = d.WorkcenterId == 0 ? stored.WorkcenterId : d.WorkcenterId;
            stored.WSWoodCutStatusId = d.WSWoodCutStatusId;
            stored.WSAssmStatusId = d.WSAssmStatusId;
            stored.WSPackStatusId = d.WSPackStatusId;
            stored.WSCardCustStatusId = d.WSCardCustStatusId;
            return stored;
        }

        /// <summary>Links a media row, keeping uploaded bytes server-side when sent.</summary>
        public Media AddMedia(int timeStudyId, string url, byte[] photo, byte[] video, string extension, string fileName, string publicId, string thumbnail)
        {
            if (photo != null || video != null)
            {
                extension = string.IsNullOrEmpty(extension) ? (video != null ? "mp4" : "jpg") : extension.TrimStart('.');
                fileName = $"{Guid.NewGuid():N}.{extension}";
                MediaBlobs[fileName] = video ?? photo;
                url = $"https://api.timestudy.example/media/{fileName}";
                thumbnail ??= url;
            }
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            var existing = Media.FirstOrDefault(m => m.TimeStudyId == timeStudyId && m.Url == url);
            if (existing != null)
            {
                return existing;
            }
            var name = fileName ?? url.Split('/').Last();
            var m = new Media
            {
                Id = Api.NextId(Media, x => x.Id),
                TimeStudyId = timeStudyId,
                Url = url,
                FileExtension = extension ?? System.IO.Path.GetExtension(name).TrimStart('.').ToLowerInvariant(),
                FileName = name,
                PublicId = publicId ?? name,
                Thumbnail = thumbnail,
            };
            Media.Add(m);
            return m;
        }

        /// <summary>Completes a study (status 2) with the completion maths.</summary>
        public void Complete(TimeStudy ts)
        {
            ts.StatusId = 2;
            Recompute(ts);
        }

        /// <summary>Today's INDIRECT study, created when missing (exactly one per day).</summary>
        public TimeStudy IndirectStudy(DateTime date)
        {
            var ts = TimeStudies.FirstOrDefault(t => Api.Same(t.IntlPart, "INDIRECT") && t.Date.Date == date.Date);
            if (ts == null)
            {
                ts = new TimeStudy
                {
                    Id = Api.NextId(TimeStudies, x => x.Id), Date = date.Date == Clock.Today ? Clock.Now : date.Date,
                    AcardNumber = "INDIRECT", IntlPart = "INDIRECT", PONum = "INDIRECT", WorkcenterId = 42, StatusId = 1,
                    Quantity = 1, Packages = 1, NumberOfWorkers = 0, CreatedBy = "server",
                };
                TimeStudies.Add(ts);
            }
            return ts;
        }
    }

    /// <summary>The routes of this file.</summary>
    public static class TimeStudiesApi
    {
        public class MediaReq { public string PublicId; public string Url; public byte[] PhotoData; public byte[] VideoData; public string FileExtension; public string FileName; public string Thumbnail; }
        public class CreateReq
        {
            public int LineID; public int AcardHeaderId; public string CreatedBy; public DateTime Date; public int NumberOfWorkers; public int SecondsOfWork;
            public int Hours; public int Minutes; public int Seconds; public string Notes; public decimal Quantity; public decimal Packages;
            public List<MediaReq> Media = new List<MediaReq>(); public int WorkcenterId; public int StatusId; public bool DeductLunch;
            public DateTime? StartDateTime; public DateTime? EndDateTime; public string AcardNumber; public string IntlPart; public string PONumber; public int ContainerId;
        }
        public class EditReq : TimeStudy
        {
            public List<Media> Media = new List<Media>();
            public List<Detail> Details = new List<Detail>();
        }
        public class IdReq { public int Id; }
        public class ListReq { public int StatusId; public int? WorkcenterId; public DateTime? Date; }
        public class PartDateReq { public string IntlPart; public DateTime Date; }
        public class DetailsReq { public List<Detail> TimestudyDetail = new List<Detail>(); }
        public class CloseReq { public List<TimeStudy> Timestudies = new List<TimeStudy>(); }
        public class ReviewReq { public string Acard; public string PONum; public string IntlPart; }
        public class StaticFileReq { public int timeStudyId; public string mediaUrl; public bool delete; }
        public class UrlReq { public string Url; }
        public class UploadReq { public int Id; public int TimestudyId; public string Guid; public byte[] StreamData; }
        public class StudyLogReq { public int timestudyId; public string guid; public DateTime dateEntered; }
        public class TabletLogReq { public string TabletId; public DateTime Date; public string Description; public string Note; }

        static Db Db => Db.Current;

        public static void Map(WebApplication app)
        {
            app.On<CreateReq>("POST", "api/timestudy/create", r =>
            {
                var line = Db.LineById(r.LineID);
                var header = Db.HeaderById(r.AcardHeaderId != 0 ? r.AcardHeaderId : line?.AcardHeaderId ?? 0);
                var ts = new TimeStudy
                {
                    Id = Api.NextId(Db.TimeStudies, x => x.Id),
                    LineID = r.LineID,
                    ACardHeaderId = header?.Id ?? r.AcardHeaderId,
                    CreatedBy = r.CreatedBy,
                    Date = r.Date == default ? Clock.Now : r.Date,
                    NumberOfWorkers = r.NumberOfWorkers,
                    SecondsOfWork = r.SecondsOfWork != 0 ? r.SecondsOfWork : r.Hours * 3600 + r.Minutes * 60 + r.Seconds,
                    Notes = r.Notes,
                    Quantity = r.Quantity,
                    Packages = r.Packages != 0 ? r.Packages : (decimal)(header?.PkgQty ?? 0),
                    WorkcenterId = r.WorkcenterId,
                    StatusId = r.StatusId == 0 ? 1 : r.StatusId,
                    DeductLunch = r.DeductLunch,
                    StartDateTime = r.StartDateTime,
                    EndDateTime = r.EndDateTime,
                    AcardNumber = r.AcardNumber ?? header?.ACARD_NUM_REF,
                    IntlPart = r.IntlPart ?? header?.Intl_Part,
                    PONum = r.PONumber ?? header?.PO_Num,
                    ContainerId = r.ContainerId,
                    ContainerPartNo = Db.ContainerById(r.ContainerId)?.partNo ?? "",
                };
                if (Db.IsWoodshop(ts.WorkcenterId))
                {
                    ts.WoodshopId = Db.TimeStudies.Select(t => t.WoodshopId).DefaultIfEmpty(0).Max() + 1;
                }
                Db.TimeStudies.Add(ts);
                foreach (var m in r.Media ?? new List<MediaReq>())
                {
                    Db.AddMedia(ts.Id, m.Url, m.PhotoData, m.VideoData, m.FileExtension, m.FileName, m.PublicId, m.Thumbnail);
                }
                if (ts.StatusId == 2)
                {
                    ts.PkgQtyProd = (float)ts.Packages;
                    ts.SecondsPerPkg = ts.Packages == 0 ? 0 : (float)(ts.SecondsOfWork / ts.Packages);
                }
                return Api.Result("TimeStudy", Db.StudyItemJson(ts));
            });

            // Header from the body; details upserted (absent ones kept); media merged by Url.
            app.On<EditReq>("PUT", "api/timestudy", r =>
            {
                var ts = Db.StudyById(r.Id) ?? throw new ApiError($"Time study {r.Id} not found");
                ts.LineID = r.LineID;
                ts.ContainerId = r.ContainerId;
                ts.ContainerPartNo = Db.ContainerById(r.ContainerId ?? 0)?.partNo ?? r.ContainerPartNo ?? "";
                ts.RecipeId = r.RecipeId;
                ts.Date = r.Date == default ? ts.Date : r.Date;
                ts.NumberOfWorkers = r.NumberOfWorkers;
                ts.StatusId = r.StatusId;
                ts.Notes = r.Notes;
                ts.CreatedBy = r.CreatedBy ?? ts.CreatedBy;
                ts.IntlPart = r.IntlPart ?? ts.IntlPart;
                ts.AcardNumber = r.AcardNumber ?? ts.AcardNumber;
                ts.PONum = r.PONum ?? ts.PONum;
                ts.Quantity = r.Quantity;
                ts.ACardHeaderId = r.ACardHeaderId;
                ts.Packages = r.Packages;
                ts.WorkcenterId = r.WorkcenterId == 0 ? ts.WorkcenterId : r.WorkcenterId;
                ts.DeductLunch = r.DeductLunch;
                ts.ContainerQty = r.ContainerQty;
                ts.FromOffline = r.FromOffline;
                ts.WoodshopId = r.WoodshopId == 0 ? ts.WoodshopId : r.WoodshopId;
                if (r.EndDateTime != null)
                {
                    ts.EndDateTime = r.EndDateTime;
                }
                foreach (var d in r.Details ?? new List<Detail>())
                {
                    d.TimeStudyId = ts.Id;
                    Db.Upsert(d);
                }
                foreach (var m in r.Media ?? new List<Media>())
                {
                    Db.AddMedia(ts.Id, m.Url, null, null, m.FileExtension, m.FileName, m.PublicId, m.Thumbnail);
                }
                Db.Recompute(ts);
                return "Success";
            });

            app.On<IdReq>("GET", "api/TimeStudy/timestudybyid", r => Db.StudyById(r.Id) is TimeStudy ts ? Db.StudyJson(ts) : Api.NotFound($"Time study {r.Id} not found"));
            app.On<IdReq>("POST", "api/timestudy/edit", r => Db.StudyById(r.Id) is TimeStudy ts ? Db.StudyJson(ts) : Api.NotFound($"Time study {r.Id} not found"));

            // Woodshop ids match the whole woodshop group; StatusId 0 = any.
            app.On<ListReq>("POST", "api/timestudy/timestudies-by-status", r =>
            {
                int wc = r.WorkcenterId ?? 0;
                var list = Db.TimeStudies.Where(t =>
                        (wc == 0 || t.WorkcenterId == wc || (Db.IsWoodshop(wc) && Db.IsWoodshop(t.WorkcenterId)))
                        && (r.Date == null || t.Date.Date == r.Date.Value.Date)
                        && (r.StatusId == 0 || t.StatusId == r.StatusId))
                    .OrderByDescending(t => t.Date).Select(Db.StudyItemJson).ToList();
                return Api.Result("TimeStudies", list);
            });

            app.On<PartDateReq>("POST", "api/TimeStudy/timestudy-by-part-and-date", r =>
            {
                var date = r.Date == default ? Clock.Today : r.Date.Date;
                if (Api.Same(r.IntlPart, "INDIRECT"))
                {
                    Db.IndirectStudy(date);
                }
                return Db.TimeStudies.Where(t => Api.Same(t.IntlPart, r.IntlPart) && t.Date.Date == date).Select(Db.StudyJson).ToList();
            });

            app.On<DetailsReq>("POST", "api/timestudy/update-detail", r => SaveDetails(r.TimestudyDetail));
            app.On<DetailsReq>("POST", "api/timestudy/add-detail", r =>
            {
                foreach (var d in r.TimestudyDetail ?? new List<Detail>())
                {
                    d.Id = 0;
                }
                return SaveDetails(r.TimestudyDetail);
            });

            app.On<CloseReq>("POST", "api/timestudy/close", r =>
            {
                foreach (var t in r.Timestudies ?? new List<TimeStudy>())
                {
                    var ts = Db.StudyById(t.Id) ?? throw new ApiError($"Time study {t.Id} not found");
                    if (t.Packages != 0)
                    {
                        ts.Packages = t.Packages;
                    }
                    Db.Complete(ts);
                }
                return "Success";
            });

            app.On("GET", "api/timestudy/active", () => Db.TimeStudies.Where(t => t.StatusId == 1 && !Db.NotACard(t.WorkcenterId)).Select(t => new
            {
                id = t.Id, acardNumber = t.AcardNumber, intlPart = t.IntlPart, poNum = t.PONum, packages = (int)t.Packages, quantity = (int)t.Quantity, date = t.Date,
                employees = Db.Details.Where(d => d.TimeStudyId == t.Id).Select(d => new { employeeId = d.EmployeeId, employee = Db.UserById(d.EmployeeId)?.username, startTime = d.StartTime, endTime = d.EndTime }).ToList(),
            }).ToList());

            app.On<ReviewReq>("POST", "api/timestudy/review", r =>
            {
                bool any = !string.IsNullOrWhiteSpace(r.Acard) || !string.IsNullOrWhiteSpace(r.PONum) || !string.IsNullOrWhiteSpace(r.IntlPart);
                var list = Db.TimeStudies.Where(t => any
                        && (string.IsNullOrWhiteSpace(r.Acard) || Api.Same(t.AcardNumber, r.Acard))
                        && (string.IsNullOrWhiteSpace(r.PONum) || Api.Same(t.PONum, r.PONum))
                        && (string.IsNullOrWhiteSpace(r.IntlPart) || Api.Same(t.IntlPart, r.IntlPart)))
                    .OrderByDescending(t => t.Date)
                    .Select(t => new
                    {
                        t.Id, Date = (DateTime?)t.Date, t.AcardNumber, PartNumber = t.IntlPart, PONumber = t.PONum,
                        Workcenter = Db.WorkCenterById(t.WorkcenterId)?.Workcenter,
                        Details = Db.Details.Where(d => d.TimeStudyId == t.Id).OrderBy(d => d.StartTime).Select(d => new
                        {
                            d.Id, TimestudyId = d.TimeStudyId, Date = d.StartTime.Date, Employee = Db.UserById(d.EmployeeId)?.username,
                            StartTime = (DateTime?)d.StartTime, EndTime = (DateTime?)d.EndTime,
                            SecondsOfWork = (int)Math.Max(0, (d.EndTime - d.StartTime).TotalSeconds),
                        }).ToList(),
                    }).ToList();
                return Api.Result("Timestudies", list);
            });

            app.On("GET", "api/TimeStudy/indirect-options", () => Db.IndirectOptions);

            app.On<StaticFileReq>("POST", "api/timestudy/add-static-file", r =>
            {
                if (Db.StudyById(r.timeStudyId) == null)
                {
                    throw new ApiError($"Time study {r.timeStudyId} not found");
                }
                if (r.delete)
                {
                    var m = Db.Media.FirstOrDefault(x => x.TimeStudyId == r.timeStudyId && x.Url == r.mediaUrl) ?? throw new ApiError("Media not found");
                    Db.Media.Remove(m);
                    return m;
                }
                return Db.AddMedia(r.timeStudyId, r.mediaUrl, null, null, null, null, null, null) ?? throw new ApiError("mediaUrl is required");
            });

            app.On<UrlReq>("POST", "api/timestudy/delete-media", r =>
            {
                int n = Db.Media.RemoveAll(m => m.Url == r.Url);
                return n == 0 ? Api.Bad("Media not found") : "Success";
            });

            foreach (var kind in new[] { "photo", "video" })
            {
                foreach (var path in new[] { $"api/timestudy/add-{kind}", $"api/timestudy/add-{kind}-data" })
                {
                    app.On<UploadReq>("POST", path, r =>
                    {
                        int id = r.TimestudyId != 0 ? r.TimestudyId : r.Id;
                        if (Db.StudyById(id) == null || r.StreamData == null)
                        {
                            throw new ApiError("Time study or data missing");
                        }
                        var m = Db.AddMedia(id, null, kind == "photo" ? r.StreamData : null, kind == "video" ? r.StreamData : null, null, null, r.Guid, null);
                        return Api.Result("Media", m);
                    });
                }
            }

            app.On<StudyLogReq>("POST", "api/timestudy/add-timestudy-log", r =>
            {
                Db.Logs.Add(new LogEntry { Id = Api.NextId(Db.Logs, x => x.Id), Kind = "timestudy", TimeStudyId = r.timestudyId, Guid = r.guid, Date = r.dateEntered == default ? Clock.Now : r.dateEntered });
                return Api.Status();
            });

            app.On<TabletLogReq>("POST", "api/timestudy/add-tablet-log", r =>
            {
                Db.Logs.Add(new LogEntry { Id = Api.NextId(Db.Logs, x => x.Id), Kind = "tablet", TabletId = r.TabletId, Date = r.Date == default ? Clock.Now : r.Date, Description = r.Description, Note = r.Note });
                return Api.Status();
            });

            app.MapGet("/media/{file}", (string file) =>
            {
                byte[] bytes;
                lock (Api.Gate)
                {
                    Db.MediaBlobs.TryGetValue(file, out bytes);
                }
                return bytes == null ? Api.NotFound("Media not found") : Results.Bytes(bytes, file.EndsWith(".mp4") ? "video/mp4" : file.EndsWith(".3gp") ? "video/3gpp" : "image/jpeg");
            });
        }

        static object SaveDetails(List<Detail> details)
        {
            var saved = new List<Detail>();
            foreach (var d in details ?? new List<Detail>())
            {
                if (Db.StudyById(d.TimeStudyId) == null)
                {
                    throw new ApiError($"Time study {d.TimeStudyId} not found");
                }
                if (d.EndTime < d.StartTime)
                {
                    d.EndTime = d.StartTime;
                }
                saved.Add(Db.Upsert(d));
            }
            foreach (var id in saved.Select(d => d.TimeStudyId).Distinct())
            {
                Db.Recompute(Db.StudyById(id));
            }
            return Api.Result("TimestudyDetail", saved);
        }
    }
}
