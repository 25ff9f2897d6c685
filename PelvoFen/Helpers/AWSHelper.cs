/*
 * Wraps calls to Amazon S3 and Amazon Textract. Each public method builds a new client from the
 * region and key pair it is given, sends one request and turns the response into a simple result.
 * No state is kept between calls, so callers pass the credentials and bucket every time. Files
 * reach a bucket through either upload overload. They can then be listed, read back or given a
 * time-limited GET link, or run through text detection, which reads the object straight from the
 * bucket by bucket and key.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using Amazon.Textract;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoFen.Helpers
{
	public class AWSHelper
	{
		/// <summary>
		/// Every S3 method here gets its client through this helper, so the credentials are applied
		/// in one place. The region comes first here but last in the client constructor.
		/// </summary>
		public AmazonS3Client GetAWSS3Client(RegionEndpoint region, string accessKey, string secretKey)
		{
			return new AmazonS3Client(accessKey, secretKey, region);
		}

		public async Task<List<S3Object>> GetS3Objects(RegionEndpoint region, string accessKey, string secretKey, string awsBucket)
		{
			var client = GetAWSS3Client(region, accessKey, secretKey);

			ListObjectsV2Request request = new ListObjectsV2Request
			{
				BucketName = awsBucket
			};
			// ListObjectsV2 returns a single page of keys, at most 1,000 per the S3 API, and no
			// continuation token is followed here.
			ListObjectsV2Response response = await client.ListObjectsV2Async(request);

			return response.S3Objects;
		}

		public async Task<GetObjectResponse> GetS3Object(RegionEndpoint region, string accessKey, string secretKey, string awsBucket, string awsPackage)
		{
			var client = GetAWSS3Client(region, accessKey, secretKey);

			GetObjectRequest request = new GetObjectRequest()
			{
				BucketName = awsBucket,
				Key = awsPackage
			};

			return await client.GetObjectAsync(request);
		}

		/// <summary>
		/// Uploads a local file by path and reports success only when S3 answers HTTP 200. Any
		/// other status yields false.
		/// </summary>
		public async Task<bool> UploadS3Object(RegionEndpoint region, string accessKey, string secretKey, string bucket, string filePath, string fileName)
		{
			var client = GetAWSS3Client(region, accessKey, secretKey);

			var request = new PutObjectRequest()
			{
				BucketName = bucket,
				Key = fileName,
				FilePath = filePath
			};

			var response = await client.PutObjectAsync(request);

			if (response.HttpStatusCode == System.Net.HttpStatusCode.OK)
				return true;

			return false;
		}

		public async Task<bool> UploadS3Object(RegionEndpoint region, string accessKey, string secretKey, string fileName, string awsBucket, System.IO.Stream image)
		{
			var client = GetAWSS3Client(region, accessKey, secretKey);

			// Streams longer than 100,000 bytes go up as a multipart upload, and shorter ones in a
			// single request.
			var fileTransferUtility = new TransferUtility(client, new TransferUtilityConfig
			{
				MinSizeBeforePartUpload = 100000
			});

			await fileTransferUtility.UploadAsync(image, awsBucket, fileName);

			return true;
		}

		/// <summary>
		/// Runs synchronous text detection on an image already stored in S3 and returns the text of
		/// each LINE block in response order, dropping every other block type. Any failure returns
		/// null instead of throwing, so callers must tell null apart from an empty list.
		/// </summary>
		public async Task<List<string>> OCRPhoto(RegionEndpoint region, string accessKey, string secretKey, string bucket, string package)
		{
			var client = new AmazonTextractClient(accessKey, secretKey, region);

			var request = new Amazon.Textract.Model.DetectDocumentTextRequest() 
			{ 
					Document = new Amazon.Textract.Model.Document() 
					{ 
						S3Object = new Amazon.Textract.Model.S3Object 
						{
							Bucket = bucket,
							Name = package
						}
					}
			};

			try
			{
				var response = await client.DetectDocumentTextAsync(request);

				var lines = new List<string>();

				foreach (var blocks in response.Blocks)
				{
					if (blocks.BlockType == BlockType.LINE)
					{
						var line = blocks.Text;
						lines.Add(line);
					}
				}

				return lines;
			}
			catch (Exception)
			{
				return null;
			}
			
		}

		public async Task<string> GetPhotoPresignedURL(RegionEndpoint awsRegion, string accessKey, string secretKey, string bucket, string url)
		{
			AmazonS3Client s3Client = GetAWSS3Client(awsRegion, accessKey, secretKey);
			// Expiry is 15 minutes after App.TORRONIXServerTime.CurrentDateTime, not after the
			// device clock.
			var request = new GetPreSignedUrlRequest
			{
				BucketName = bucket,
				Key = url,
				Expires = App.TORRONIXServerTime.CurrentDateTime.AddMinutes(15),
				Verb = HttpVerb.GET
			};

			return s3Client.GetPreSignedURL(request);
		}

	}
}
