// Stand-in for AWSSDK.Textract (Amazon.Textract.Model): the request and response shapes of DetectDocumentText.
using System.Collections.Generic;

namespace Amazon.Textract.Model
{
    /// <summary>
    /// Asks for the text of one document.
    /// </summary>
    public class DetectDocumentTextRequest
    {
        /// <summary>
        /// The document to read.
        /// </summary>
        public Document Document { get; set; }
    }

    /// <summary>
    /// A document stored in S3.
    /// </summary>
    public class Document
    {
        /// <summary>
        /// Where the document is stored.
        /// </summary>
        public S3Object S3Object { get; set; }
    }

    /// <summary>
    /// An object in an S3 bucket.
    /// </summary>
    public class S3Object
    {
        /// <summary>
        /// The bucket name.
        /// </summary>
        public string Bucket { get; set; }

        /// <summary>
        /// The object key.
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// The text found in a document.
    /// </summary>
    public class DetectDocumentTextResponse
    {
        /// <summary>
        /// Each LINE followed by its WORDs, top to bottom.
        /// </summary>
        public List<Block> Blocks { get; set; } = new List<Block>();
    }

    /// <summary>
    /// One piece of recognised text.
    /// </summary>
    public class Block
    {
        /// <summary>
        /// Whether this is a line or a word.
        /// </summary>
        public BlockType BlockType { get; set; }

        /// <summary>
        /// The recognised text.
        /// </summary>
        public string Text { get; set; }
    }
}
