/*
 * Checks that photos and videos captured on the tablet are uploaded to an S3-compatible bucket,
 * recorded on the study and listed. It also checks that a photo of an A-card fills the card
 * fields, that an unknown card starts a study, that media can be viewed and deleted, and that
 * scanned barcodes fill a card. Scripts are built from small helpers: OpenStudy or OpenACards
 * navigate to the right page, and AddMedia queues a camera file and taps a label. Each resulting
 * screen is checked together with the back end's study record and the bucket's key listing. The
 * final tests call back-end endpoints directly to pin the rules the screens rely on.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using Xunit;

namespace PelvoFen.Tests
{
    /// <summary>
    /// From the start: study photos and videos in both editors (S3 stand-in), the A-card
    /// photo read by tesseract, a study for an unknown card, viewing and deleting media, and
    /// Code-128 barcodes; then the rules they rest on.
    /// </summary>
    [Collection("app")]
    public class MediaTests
    {
        /// <summary>
        /// This is the bucket's base URL. Stored media URLs are expected to start with it, and the
        /// S3 client below lists keys from it.
        /// </summary>
        const string MediaBase = "http://127.0.0.1:9000/pelvofen-acards/";
        /// <summary>
        /// This client is separate from the back end's client and is used only to list the bucket's
        /// keys.
        /// </summary>
        static readonly HttpClient S3 = new HttpClient { BaseAddress = new Uri(MediaBase) };

        /// <summary>
        /// A 1-bit PNG of an A-card's printed fields: receiver R240101, PO PO-77120, part INT-4410.
        /// </summary>
        static readonly string Card = Path.Combine(BackEnd.Root, "tests/PelvoFen.Tests/acard.png");

        readonly BackEnd backEnd;

        public MediaTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
            backEnd.Reset();
        }

        /// <summary>
        /// The JSON is passed as a string, and Send sends string bodies as they are, without
        /// serializing them again.
        /// </summary>
        static string Post(string path, string json) => BackEnd.Send("POST", path, json);

        /// <summary>
        /// The keys in the A-card bucket.
        /// </summary>
        static string Bucket() => S3.GetStringAsync("?list-type=2").Result;

        /// <summary>
        /// A file of the given bytes, as the camera would return it.
        /// </summary>
        static string TempFile(string extension, byte[] bytes)
        {
            // Each file goes into its own new temp directory, so several captures in one test keep
            // the same file name without overwriting each other.
            string path = Path.Combine(Directory.CreateTempSubdirectory("media-test").FullName, "capture" + extension);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// Nothing here checks the bytes; the assertions follow the .mp4 extension to the stored
        /// URL and the bucket key.
        /// </summary>
        static string Video() => TempFile(".mp4", Encoding.ASCII.GetBytes("stand-in video bytes"));

        /// <summary>
        /// An 8x8 white PNG: a photo with no text on it.
        /// </summary>
        static string Blank() => TempFile(".png", Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAIAQAAAADsdIMmAAAADElEQVQI12P4z4ACAT/QB/mI84VSAAAAAElFTkSuQmCC"));

        /// <summary>
        /// Opens study 201 of Line 1 in an editor ("NewTimeStudies" or the old "HomeTimeStudies")
        /// with its photos and videos shown.
        /// </summary>
        static string OpenStudy(string list) =>
            Tablet.Login("Sam Carter") + $"pick Picker@0 \"Line 1\"\ntap {list}\ntap 201\nanswer Edit\ntap TimeStudyDetailPhotosVideos\n";

        /// <summary>
        /// The camera command queues a file for the next capture and the label tap triggers the
        /// capture. The one-second wait gives the upload time to finish before the next command.
        /// </summary>
        static string AddMedia(string file, string label) => $"camera {file}\ntap {label}\nwait 1000\n";

        static string OpenACards() => Tablet.Login("Sam Carter") + "pick Picker@0 \"Line 1\"\ntap NewTimeStudies\ntap Add\n";

        /// <summary>
        /// Reads study 201 directly from the back end, without going through the tablet.
        /// </summary>
        static string Study201() => BackEnd.Http.GetStringAsync("api/TimeStudy/timestudybyid?Id=201").Result;

        [Fact]
        public void PhotoAndVideoAddedInTheNewEditorAreUploadedRecordedAndListed()
        {
            // Tablet.Last keeps only the final screen, so the two-row count means both uploads are
            // listed together.
            var screen = Tablet.Last(Tablet.Run(OpenStudy("NewTimeStudies") + AddMedia(Card, "AddPhotoLabel") + AddMedia(Video(), "AddVideoLabel")));

            Assert.Contains("CollectionView 2 rows", screen);
            var study = Study201();
            // The stored URL must sit under the bucket base, contain a fixed prefix followed by
            // Line1, and end in .jpeg even though the captured file is a PNG.
            Assert.Matches("\"Url\":\"" + MediaBase + "TORRONIXAcard\\.Line1\\.[^\"]*\\.jpeg\"", study);
            Assert.Matches("\"Url\":\"" + MediaBase + "TORRONIXAcard\\.Line1\\.[^\"]*\\.mp4\"", study);
            var bucket = Bucket();
            Assert.Contains(".jpeg</Key>", bucket);
            Assert.Contains(".mp4</Key>", bucket);
        }

        [Fact]
        public void OldEditorRecordsAPhotoAndAVideo()
        {
            // The same captures in the old editor are checked only through the stored study and
            // the bucket, not through the screen.
            Tablet.Run(OpenStudy("HomeTimeStudies") + AddMedia(Card, "AddPhotoLabel") + AddMedia(Video(), "AddVideoLabel"));

            var study = Study201();
            Assert.Contains(".jpeg\"", study);
            Assert.Contains(".mp4\"", study);
            Assert.Contains(".mp4</Key>", Bucket());
        }

        [Fact]
        public void ScanFillsTheACardFieldsFromThePhotographedCard()
        {
            // Scan reads the queued camera file as the card photo, and the wait lets text
            // recognition finish before the final screen is printed.
            var screen = Tablet.Last(Tablet.Run(OpenACards() + $"camera {Card}\ntap Scan\nwait 1000"));

            Assert.Contains("Entry #ReceiverNo \"R240101\"", screen);
            Assert.Contains("Entry #PO \"PO-77120\"", screen);
            Assert.Contains("Entry #Part \"INT-4410\"", screen);
        }

        [Fact]
        public void ReviewPageScanFillsOnlyTheACard()
        {
            // When Scan runs from the review page, only the receiver field may be filled; PO and
            // part must stay empty.
            var screen = Tablet.Last(Tablet.Run(Tablet.Login("Sam Carter") + $"tap ReviewAcardTimestudy\ncamera {Card}\ntap Scan\nwait 1000"));

            Assert.Contains("Entry #ReceiverNo \"R240101\"", screen);
            Assert.Contains("Entry #PO \"\"", screen);
            Assert.Contains("Entry #Part \"\"", screen);
        }

        [Fact]
        public void UnknownCardStartsAStudyAndUploadsItsPhoto()
        {
            // These values belong to a card that is not in the seed, and a photo is queued before
            // Search.
            var screen = Tablet.Last(Tablet.Run(OpenACards() +
                $"type ReceiverNo R999001\ntype PO PO-99999\ntype Part NEW-1\ncamera {Card}\ntap Search\nwait 1000"));

            Assert.Contains("(EditTimeStudyNew)", screen);
            Assert.Contains("\"R999001\"", screen);
            // Lists studies by a status id and a work-center id; the new study must be among them
            // with the typed receiver number.
            var open = Post("api/timestudy/timestudies-by-status", "{\"StatusId\":1,\"WorkcenterId\":10}");
            Assert.Contains("\"AcardNumber\":\"R999001\"", open);
            // The photo queued before Search must have been uploaded under the line's key prefix.
            Assert.Contains("TORRONIXAcard.Line1.", Bucket());
        }

        [Fact]
        public void UnknownCardWithoutAPhotoStartsAOnePackageStudy()
        {
            // This is the same search with no camera file queued.
            var screen = Tablet.Last(Tablet.Run(OpenACards() + "type ReceiverNo R999001\ntype PO PO-99999\ntype Part NEW-1\ntap Search\nwait 1000"));

            // Only the start of each value is matched, so any formatting after the leading 1 is
            // accepted.
            Assert.Contains("Entry #Quantity \"1", screen);
            Assert.Contains("Entry #Packages \"1", screen);
            // With no photo, nothing is uploaded, so the listing holds no key element at all.
            Assert.DoesNotContain("<Key>", Bucket());
        }

        [Fact]
        public void OldEditorViewsAndDeletesAStudyPhoto()
        {
            // Going back and reopening reloads the media list. Tapping the .jpeg row brings up a
            // choice, answered first with View Photo and then, after Close, with Delete Photo.
            var screen = Tablet.Run(OpenStudy("HomeTimeStudies") + AddMedia(Card, "AddPhotoLabel") +
                "back\ntap 201\nanswer Edit\ntap TimeStudyDetailPhotosVideos\ntap .jpeg\nanswer \"View Photo\"\ntap Close\ntap .jpeg\nanswer \"Delete Photo\"\nwait 500");

            // The media view must open as the first modal and show the image at the stored URL.
            Assert.Matches("\\(MediaView\\) \\[modal 1\\] ===\nImage \"" + MediaBase + "TORRONIXAcard\\.Line1\\.[^\"]*\\.jpeg\"", screen);
            Assert.Contains("CollectionView #PhotoList 0 rows", Tablet.Last(screen));
            Assert.Contains("\"Media\":[]", Study201());

            // The second run, in Spanish, starts again from the seed, so the delete is checked
            // with the translated answer as well.
            backEnd.Reset();
            var spanish = Tablet.Run(Tablet.Login("Sam Carter") + "pick Picker@1 Espanol\npick Picker@0 \"Line 1\"\ntap HomeTimeStudies\ntap 201\nanswer Editar\n" +
                "tap TimeStudyDetailPhotosVideos\n" + AddMedia(Card, "AddPhotoLabel") +
                "back\ntap 201\nanswer Editar\ntap TimeStudyDetailPhotosVideos\ntap .jpeg\nanswer \"Eliminar foto\"\nwait 500");
            Assert.Contains("CollectionView #PhotoList 0 rows", Tablet.Last(spanish));
            Assert.Contains("\"Media\":[]", Study201());
        }

        [Fact]
        public void MediaViewPlaysAnythingButAJpegAsVideo()
        {
            // The tap targets the element labelled with that character, and the media view must
            // then play the .mp4 URL as video.
            var screen = Tablet.Last(Tablet.Run(OpenStudy("NewTimeStudies") + AddMedia(Video(), "AddVideoLabel") + "tap \uf03d"));

            Assert.Contains("(MediaView)", screen);
            Assert.Matches("video \"" + MediaBase + "TORRONIXAcard\\.Line1\\.[^\"]*\\.mp4\"", screen);
        }

        [Fact]
        public void UnreadCardPhotoOpensTheScannerWhoseThreeCodesFillTheStoredCard()
        {
            // A blank photo gives no readable card, so the alert is answered and the barcode
            // scanner opens. The scanned codes are lowercase and one of them is repeated.
            var screen = Tablet.Run(OpenACards() + $"camera {Blank()}\ntap Scan\nwait 1000\nanswer Ok\n" +
                "scan int-4410\nscan int-4410\nscan po-77120\nscan r240101\nwait 1000");

            Assert.Contains("Alert \"Alert\": Acard not found", screen);
            Assert.Contains("(BarcodeScanner)", screen);
            var last = Tablet.Last(screen);
            Assert.Contains("(ACards)", last);
            // The fields come back in the stored card's uppercase form, not as they were scanned.
            Assert.Contains("Entry #ReceiverNo \"R240101\"", last);
            Assert.Contains("Entry #PO \"PO-77120\"", last);
            Assert.Contains("Entry #Part \"INT-4410\"", last);
        }

        [Fact]
        public void ScannedCodesStayAsReadWhenTheCardHasSeveralLines()
        {
            // These are a different card's codes, and per the test's name, that card has several
            // lines.
            var screen = Tablet.Last(Tablet.Run(OpenACards() + $"camera {Blank()}\ntap Scan\nwait 1000\nanswer Ok\n" +
                "scan int-5520\nscan po-77130\nscan r240103\nwait 1000"));

            // Lowercase in the result shows that no lookup replaced the scanned text.
            Assert.Contains("Entry #ReceiverNo \"r240103\"", screen);
            Assert.Contains("Entry #Part \"int-5520\"", screen);
        }

        [Fact]
        public void StaticFilesLinkAndUnlinkMediaAndDeleteMediaRemovesByUrl()
        {
            // With delete false, a media URL is linked to study 201; these two calls link one
            // photo and one video.
            Post("api/timestudy/add-static-file", "{\"timeStudyId\":201,\"mediaUrl\":\"" + MediaBase + "a.jpeg\",\"delete\":false}");
            Post("api/timestudy/add-static-file", "{\"timeStudyId\":201,\"mediaUrl\":\"" + MediaBase + "b.mp4\",\"delete\":false}");
            // The recorded file extension comes from the end of the linked URL.
            Assert.Contains("\"FileExtension\":\"mp4\"", Study201());

            // With delete true, the photo is unlinked. delete-media then removes the video by its
            // URL and replies with the quoted string Success.
            Post("api/timestudy/add-static-file", "{\"timeStudyId\":201,\"mediaUrl\":\"" + MediaBase + "a.jpeg\",\"delete\":true}");
            Assert.Equal("\"Success\"", Post("api/timestudy/delete-media", "{\"Url\":\"" + MediaBase + "b.mp4\"}"));
            Assert.Contains("\"Media\":[]", Study201());

            // Deleting the same URL a second time, and linking media to an unknown study, both
            // reply with "not found" instead of succeeding.
            Assert.Contains("Media not found", Post("api/timestudy/delete-media", "{\"Url\":\"" + MediaBase + "b.mp4\"}"));
            Assert.Contains("not found", Post("api/timestudy/add-static-file", "{\"timeStudyId\":999999,\"mediaUrl\":\"x.jpeg\",\"delete\":false}"));
        }

        [Theory]
        [InlineData("[\"RECEIVER R240101\",\"PO PO-77120\"]", "\"acardNumber\":\"R240101\"")]
        [InlineData("[\"RECEIVER R240101\",\"r240102\"]", "\"acardNumber\":\"R240102\"")]
        [InlineData("[\"PART INT-4410\",\"PO PO-77120\"]", "\"acards\":[]")]
        public void OcrLinesFindCardsByTheirReceiverNumber(string lines, string expected)
        {
            // Each case posts OCR text lines. The second case finds R240102 from a bare lowercase
            // line, and the third, with only part and PO lines, finds no card.
            Assert.Contains(expected, Post("api/billing/acardbillingfullarray", "{\"param\":" + lines + "}"));
        }
    }
}
