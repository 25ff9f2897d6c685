// Stand-in for AWS S3 as the app's AWS SDK calls it (AWS_ENDPOINT_URL_S3 = this port, path-style):
// PutObject (aws-chunked / STREAMING-* bodies decoded), GetObject (with Range), HeadObject,
// DeleteObject, ListObjectsV2 / ListObjects, multipart upload (create / part / complete / abort),
// presigned GETs (query signatures accepted unchecked). Objects are kept in memory per bucket;
// the buckets are the appBucket values of the seed's apps, holding the seed's S3Objects at load.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

namespace ApiServer
{
    /// <summary>
    /// The in-memory S3 endpoint.
    /// </summary>
    public static class S3
    {
        const string Ns = "http://s3.amazonaws.com/doc/2006-03-01/";

        class StoredObject
        {
            public byte[] Data;
            public string ETag;
            public DateTime LastModified;
            public string ContentType;
        }

        class Upload
        {
            public string Bucket;
            public string Key;
            public string ContentType;
            public SortedDictionary<int, byte[]> Parts = new SortedDictionary<int, byte[]>();
        }

        static readonly object Lock = new object();
        static Dictionary<string, SortedDictionary<string, StoredObject>> buckets = new Dictionary<string, SortedDictionary<string, StoredObject>>();
        static Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();

        /// <summary>Empties the store and creates the given buckets.</summary>
        public static void Reset(IEnumerable<string> names)
        {
            lock (Lock)
            {
                buckets = names.Distinct().ToDictionary(n => n, n => new SortedDictionary<string, StoredObject>(StringComparer.Ordinal));
                uploads = new Dictionary<string, Upload>();
            }
        }

        /// <summary>Stores an object in an existing bucket (the seed's files).</summary>
        public static void Put(string bucket, string key, byte[] data)
        {
            SortedDictionary<string, StoredObject> store;
            lock (Lock)
            {
                store = buckets[bucket];
            }
            Store(store, key, data, null);
        }

        /// <summary>Handles one S3 request.</summary>
        public static async Task Handle(HttpContext c)
        {
            // Neither the Authorization header nor a presigned query signature is checked in this
            // stub, so any request is served, while S3 answers a missing or wrong signature with
            // 403.
            var req = c.Request;
            string raw = c.Features.Get<IHttpRequestFeature>()?.RawTarget ?? req.Path.Value;
            string path = Uri.UnescapeDataString(raw.Split('?')[0]).TrimStart('/');
            var q = req.Query;
            string bucket, key;
            string host = req.Host.Host;
            string hostBucket = host.Contains('.') && !System.Net.IPAddress.TryParse(host, out _) ? host.Split('.')[0] : null;
            lock (Lock)
            {
                if (hostBucket != null && buckets.ContainsKey(hostBucket))
                {
                    bucket = hostBucket;
                    key = path;
                }
                else
                {
                    int slash = path.IndexOf('/');
                    bucket = slash < 0 ? path : path.Substring(0, slash);
                    key = slash < 0 ? "" : path.Substring(slash + 1);
                }
            }
            string method = req.Method.ToUpperInvariant();
            byte[] body = await ReadBody(req);

            if (bucket == "")
            {
                if (method == "GET")
                {
                    XElement xml;
                    lock (Lock)
                    {
                        // Every bucket reports the current time as its CreationDate in this stub,
                        // whereas S3 lists the time each bucket was created.
                        xml = El("ListAllMyBucketsResult", El("Owner", El("ID", "standin"), El("DisplayName", "standin")),
                            El("Buckets", buckets.Keys.Select(b => El("Bucket", El("Name", b), El("CreationDate", Iso(DateTime.UtcNow))))));
                    }
                    await Xml(c, 200, xml);
                    return;
                }
                await Error(c, 405, "MethodNotAllowed", "Unsupported request", "");
                return;
            }

            SortedDictionary<string, StoredObject> store;
            lock (Lock)
            {
                if (!buckets.TryGetValue(bucket, out store))
                {
                    if (method == "PUT" && key == "")
                    {
                        buckets[bucket] = new SortedDictionary<string, StoredObject>(StringComparer.Ordinal);
                        store = null;
                    }
                }
            }
            if (store == null)
            {
                if (method == "PUT" && key == "")
                {
                    c.Response.StatusCode = 200;
                    return;
                }
                await Error(c, 404, "NoSuchBucket", "The specified bucket does not exist", bucket);
                return;
            }

            if (key == "")
            {
                if (method == "GET")
                {
                    await List(c, bucket, store);
                }
                else if (method == "HEAD" || method == "PUT")
                {
                    c.Response.StatusCode = 200;
                }
                else
                {
                    // DELETE on a bucket gets 405 in this stub, unlike S3, where DeleteBucket
                    // removes an empty bucket and answers 204.
                    await Error(c, 405, "MethodNotAllowed", "Unsupported bucket request", bucket);
                }
                return;
            }

            if (method == "POST" && q.ContainsKey("uploads"))
            {
                string id = Guid.NewGuid().ToString("N");
                lock (Lock)
                {
                    uploads[id] = new Upload { Bucket = bucket, Key = key, ContentType = req.ContentType };
                }
                await Xml(c, 200, El("InitiateMultipartUploadResult", El("Bucket", bucket), El("Key", key), El("UploadId", id)));
                return;
            }
            if (q.ContainsKey("uploadId"))
            {
                await Multipart(c, method, bucket, key, q["uploadId"].ToString(), body, store);
                return;
            }

            switch (method)
            {
                case "PUT":
                    if (req.Headers.TryGetValue("x-amz-copy-source", out var source))
                    {
                        string src = Uri.UnescapeDataString(source.ToString().Split('?')[0]).TrimStart('/');
                        var parts = src.Split('/', 2);
                        StoredObject from = null;
                        lock (Lock)
                        {
                            if (parts.Length == 2 && buckets.TryGetValue(parts[0], out var fb))
                            {
                                fb.TryGetValue(parts[1], out from);
                            }
                        }
                        if (from == null)
                        {
                            await Error(c, 404, "NoSuchKey", "The specified key does not exist.", src);
                            return;
                        }
                        var copy = Store(store, key, from.Data, from.ContentType);
                        await Xml(c, 200, El("CopyObjectResult", El("LastModified", Iso(copy.LastModified)), El("ETag", copy.ETag)));
                        return;
                    }
                    // User metadata headers (x-amz-meta-*) and a Content-MD5 header are ignored in
                    // this stub. S3 stores the metadata and returns it on GET and HEAD, and it
                    // rejects a body whose MD5 does not match with BadDigest.
                    var put = Store(store, key, body, req.ContentType);
                    c.Response.Headers["ETag"] = put.ETag;
                    c.Response.StatusCode = 200;
                    return;
                case "GET":
                case "HEAD":
                    StoredObject o;
                    lock (Lock)
                    {
                        store.TryGetValue(key, out o);
                    }
                    if (o == null)
                    {
                        if (method == "HEAD")
                        {
                            c.Response.StatusCode = 404;
                            return;
                        }
                        await Error(c, 404, "NoSuchKey", "The specified key does not exist.", key);
                        return;
                    }
                    await Send(c, o, method == "HEAD");
                    return;
                case "DELETE":
                    lock (Lock)
                    {
                        store.Remove(key);
                    }
                    c.Response.StatusCode = 204;
                    return;
                default:
                    await Error(c, 405, "MethodNotAllowed", "Unsupported object request", key);
                    return;
            }
        }

        static StoredObject Store(SortedDictionary<string, StoredObject> store, string key, byte[] data, string contentType, string etag = null)
        {
            var o = new StoredObject
            {
                Data = data,
                ETag = etag ?? "\"" + Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant() + "\"",
                LastModified = DateTime.UtcNow,
                ContentType = string.IsNullOrEmpty(contentType) ? "application/octet-stream" : contentType,
            };
            lock (Lock)
            {
                store[key] = o;
            }
            return o;
        }

        static async Task Send(HttpContext c, StoredObject o, bool headOnly)
        {
            var res = c.Response;
            long start = 0, end = o.Data.Length - 1;
            int status = 200;
            string range = c.Request.Headers["Range"].ToString();
            if (range.StartsWith("bytes=") && o.Data.Length > 0)
            {
                var p = range.Substring(6).Split('-');
                if (p[0] == "")
                {
                    start = Math.Max(0, o.Data.Length - long.Parse(p[1], CultureInfo.InvariantCulture));
                }
                else
                {
                    start = long.Parse(p[0], CultureInfo.InvariantCulture);
                    if (p.Length > 1 && p[1] != "")
                    {
                        end = Math.Min(end, long.Parse(p[1], CultureInfo.InvariantCulture));
                    }
                }
                if (start > end)
                {
                    await Error(c, 416, "InvalidRange", "The requested range is not satisfiable", "");
                    return;
                }
                status = 206;
                res.Headers["Content-Range"] = $"bytes {start}-{end}/{o.Data.Length}";
            }
            res.StatusCode = status;
            res.ContentType = o.ContentType;
            res.ContentLength = end - start + 1;
            res.Headers["ETag"] = o.ETag;
            res.Headers["Last-Modified"] = o.LastModified.ToString("R", CultureInfo.InvariantCulture);
            res.Headers["Accept-Ranges"] = "bytes";
            if (!headOnly)
            {
                await res.Body.WriteAsync(o.Data, (int)start, (int)(end - start + 1));
            }
        }

        static async Task Multipart(HttpContext c, string method, string bucket, string key, string id, byte[] body, SortedDictionary<string, StoredObject> store)
        {
            Upload up;
            lock (Lock)
            {
                uploads.TryGetValue(id, out up);
            }
            if (up == null || up.Bucket != bucket || up.Key != key)
            {
                await Error(c, 404, "NoSuchUpload", "The specified upload does not exist.", key);
                return;
            }
            switch (method)
            {
                case "PUT":
                    int number = int.Parse(c.Request.Query["partNumber"].ToString(), CultureInfo.InvariantCulture);
                    lock (Lock)
                    {
                        up.Parts[number] = body;
                    }
                    c.Response.Headers["ETag"] = "\"" + Convert.ToHexString(MD5.HashData(body)).ToLowerInvariant() + "\"";
                    c.Response.StatusCode = 200;
                    return;
                case "POST":
                    // Only the part numbers are read here. The listed ETags are not compared, the
                    // numbers need not ascend, and an empty list takes every uploaded part. There
                    // is also no minimum size for parts before the last. S3 rejects each of these
                    // cases, with InvalidPart, InvalidPartOrder, MalformedXML and EntityTooSmall.
                    var listed = XDocument.Parse(Encoding.UTF8.GetString(body)).Descendants().Where(e => e.Name.LocalName == "PartNumber")
                        .Select(e => int.Parse(e.Value, CultureInfo.InvariantCulture)).ToList();
                    List<byte[]> parts;
                    lock (Lock)
                    {
                        if (listed.Any(n => !up.Parts.ContainsKey(n)))
                        {
                            parts = null;
                        }
                        else
                        {
                            parts = (listed.Count > 0 ? listed : up.Parts.Keys.ToList()).Select(n => up.Parts[n]).ToList();
                            uploads.Remove(id);
                        }
                    }
                    if (parts == null)
                    {
                        await Error(c, 400, "InvalidPart", "One or more of the specified parts could not be found.", key);
                        return;
                    }
                    var data = parts.SelectMany(p => p).ToArray();
                    var md5s = parts.SelectMany(p => MD5.HashData(p)).ToArray();
                    var etag = "\"" + Convert.ToHexString(MD5.HashData(md5s)).ToLowerInvariant() + "-" + parts.Count + "\"";
                    Store(store, key, data, up.ContentType, etag);
                    await Xml(c, 200, El("CompleteMultipartUploadResult", El("Location", $"http://{c.Request.Host}/{bucket}/{key}"), El("Bucket", bucket), El("Key", key), El("ETag", etag)));
                    return;
                case "DELETE":
                    lock (Lock)
                    {
                        uploads.Remove(id);
                    }
                    c.Response.StatusCode = 204;
                    return;
                default:
                    await Error(c, 405, "MethodNotAllowed", "Unsupported upload request", key);
                    return;
            }
        }

        static async Task List(HttpContext c, string bucket, SortedDictionary<string, StoredObject> store)
        {
            var q = c.Request.Query;
            bool v2 = q["list-type"] == "2";
            string prefix = q["prefix"].ToString();
            string delimiter = q["delimiter"].ToString();
            bool urlEncode = q["encoding-type"] == "url";
            // max-keys is not capped in this stub, so a larger value can return more than 1000
            // entries in one page, while S3 never returns more than 1000.
            int max = int.TryParse(q["max-keys"], out int m) ? m : 1000;
            string after = v2
                ? (q.ContainsKey("continuation-token") ? Encoding.UTF8.GetString(Convert.FromBase64String(q["continuation-token"].ToString())) : q["start-after"].ToString())
                : q["marker"].ToString();
            List<KeyValuePair<string, StoredObject>> all;
            lock (Lock)
            {
                all = store.Where(kv => kv.Key.StartsWith(prefix, StringComparison.Ordinal) && string.CompareOrdinal(kv.Key, after) > 0).ToList();
            }
            var contents = new List<KeyValuePair<string, StoredObject>>();
            var commonPrefixes = new SortedSet<string>(StringComparer.Ordinal);
            foreach (var kv in all)
            {
                if (contents.Count + commonPrefixes.Count >= max)
                {
                    break;
                }
                int i = delimiter == "" ? -1 : kv.Key.IndexOf(delimiter, prefix.Length, StringComparison.Ordinal);
                if (i >= 0)
                {
                    commonPrefixes.Add(kv.Key.Substring(0, i + delimiter.Length));
                }
                else
                {
                    contents.Add(kv);
                }
            }
            bool truncated = contents.Count + commonPrefixes.Count < all.Count && contents.Count + commonPrefixes.Count >= max;
            string K(string k) => urlEncode ? Uri.EscapeDataString(k) : k;
            var root = El("ListBucketResult", El("Name", bucket), El("Prefix", K(prefix)), El("MaxKeys", max), El("IsTruncated", truncated ? "true" : "false"));
            if (urlEncode)
            {
                root.Add(El("EncodingType", "url"));
            }
            if (delimiter != "")
            {
                root.Add(El("Delimiter", K(delimiter)));
            }
            if (v2)
            {
                root.Add(El("KeyCount", contents.Count + commonPrefixes.Count));
                if (q.ContainsKey("continuation-token"))
                {
                    root.Add(El("ContinuationToken", q["continuation-token"].ToString()));
                }
                if (truncated && contents.Count > 0)
                {
                    root.Add(El("NextContinuationToken", Convert.ToBase64String(Encoding.UTF8.GetBytes(contents[^1].Key))));
                }
            }
            else
            {
                root.Add(El("Marker", K(after)));
                if (truncated && contents.Count > 0)
                {
                    root.Add(El("NextMarker", K(contents[^1].Key)));
                }
            }
            foreach (var kv in contents)
            {
                root.Add(El("Contents", El("Key", K(kv.Key)), El("LastModified", Iso(kv.Value.LastModified)), El("ETag", kv.Value.ETag),
                    El("Size", kv.Value.Data.Length), El("StorageClass", "STANDARD")));
            }
            foreach (var p in commonPrefixes)
            {
                root.Add(El("CommonPrefixes", El("Prefix", K(p))));
            }
            await Xml(c, 200, root);
        }

        /// <summary>Reads the body, decoding aws-chunked framing (size[;chunk-signature=…]\r\n data \r\n … 0 …).</summary>
        static async Task<byte[]> ReadBody(HttpRequest req)
        {
            using var ms = new MemoryStream();
            await req.Body.CopyToAsync(ms);
            byte[] data = ms.ToArray();
            string sha = req.Headers["x-amz-content-sha256"].ToString();
            bool chunked = sha.StartsWith("STREAMING-", StringComparison.Ordinal) || req.Headers["Content-Encoding"].ToString().Contains("aws-chunked");
            if (!chunked)
            {
                return data;
            }
            var output = new MemoryStream();
            int pos = 0;
            while (pos < data.Length)
            {
                int eol = IndexOfCrlf(data, pos);
                if (eol < 0)
                {
                    break;
                }
                string header = Encoding.ASCII.GetString(data, pos, eol - pos);
                // Chunk signatures, and any trailer after the zero-size chunk, are skipped without
                // checking. S3 verifies each chunk's signature in a signed streaming upload.
                int size = Convert.ToInt32(header.Split(';')[0].Trim(), 16);
                pos = eol + 2;
                if (size == 0)
                {
                    break;
                }
                output.Write(data, pos, size);
                pos += size + 2;
            }
            return output.ToArray();
        }

        static int IndexOfCrlf(byte[] data, int start)
        {
            for (int i = start; i + 1 < data.Length; i++)
            {
                if (data[i] == '\r' && data[i + 1] == '\n')
                {
                    return i;
                }
            }
            return -1;
        }

        static XElement El(string name, params object[] content) => new XElement(XName.Get(name, Ns), content);

        static string Iso(DateTime utc) => utc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

        static async Task Xml(HttpContext c, int status, XElement root)
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = "application/xml";
            await c.Response.WriteAsync("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + root.ToString(SaveOptions.DisableFormatting));
        }

        static async Task Error(HttpContext c, int status, string code, string message, string resource)
        {
            c.Response.StatusCode = status;
            c.Response.ContentType = "application/xml";
            var xml = new XElement("Error", new XElement("Code", code), new XElement("Message", message), new XElement("Resource", resource), new XElement("RequestId", Guid.NewGuid().ToString("N")));
            await c.Response.WriteAsync("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + xml.ToString(SaveOptions.DisableFormatting));
        }
    }
}
