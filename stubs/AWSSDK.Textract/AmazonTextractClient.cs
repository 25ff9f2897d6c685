// Stand-in for AWSSDK.Textract (AmazonTextractClient, BlockType): reads the document from S3 with the same keys and
// region (AWS_ENDPOINT_URL_S3 points the S3 SDK at a local endpoint) and runs Debian's `tesseract <file> stdout`.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Textract.Model;

namespace Amazon.Textract
{
    /// <summary>
    /// The kind of a recognised block.
    /// </summary>
    public enum BlockType
    {
        LINE,
        WORD
    }

    /// <summary>
    /// Finds text in documents stored in S3.
    /// </summary>
    public class AmazonTextractClient
    {
        private readonly string accessKey;
        private readonly string secretKey;
        private readonly RegionEndpoint region;

        /// <summary>
        /// Creates a client with the given keys and region; S3 is read with the same.
        /// </summary>
        public AmazonTextractClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
            accessKey = awsAccessKeyId;
            secretKey = awsSecretAccessKey;
            this.region = region;
        }

        /// <summary>
        /// Reads the S3 object named by the request and returns a LINE block per non-empty line of text found,
        /// each followed by WORD blocks for its words. S3 and tesseract failures are thrown.
        /// </summary>
        public async Task<DetectDocumentTextResponse> DetectDocumentTextAsync(DetectDocumentTextRequest request, CancellationToken cancellationToken = default)
        {
            var location = request.Document.S3Object;
            string file = Path.Combine(Path.GetTempPath(), "textract-" + Guid.NewGuid().ToString("N") + Path.GetExtension(location.Name));
            try
            {
                var config = new AmazonS3Config { RegionEndpoint = region };
                if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_S3")))
                {
                    config.ForcePathStyle = true;
                }

                using (var s3 = new AmazonS3Client(accessKey, secretKey, config))
                using (var response = await s3.GetObjectAsync(new GetObjectRequest { BucketName = location.Bucket, Key = location.Name }, cancellationToken))
                using (var target = File.Create(file))
                {
                    await response.ResponseStream.CopyToAsync(target, cancellationToken);
                }

                string text = await RunTesseractAsync(file, cancellationToken);
                var result = new DetectDocumentTextResponse();
                foreach (string rawLine in text.Split('\n'))
                {
                    string line = rawLine.Trim();
                    if (line.Length == 0)
                    {
                        continue;
                    }

                    result.Blocks.Add(new Block { BlockType = BlockType.LINE, Text = line });
                    foreach (string word in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        result.Blocks.Add(new Block { BlockType = BlockType.WORD, Text = word });
                    }
                }

                return result;
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static async Task<string> RunTesseractAsync(string file, CancellationToken cancellationToken)
        {
            var start = new ProcessStartInfo("tesseract")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(file);
            start.ArgumentList.Add("stdout");

            using (var process = Process.Start(start))
            {
                Task<string> output = process.StandardOutput.ReadToEndAsync(cancellationToken);
                Task<string> error = process.StandardError.ReadToEndAsync(cancellationToken);
                await process.WaitForExitAsync(cancellationToken);
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("tesseract failed: " + (await error).Trim());
                }

                return (await output).Replace("\f", "\n");
            }
        }
    }
}
