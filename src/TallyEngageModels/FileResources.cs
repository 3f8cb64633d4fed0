/*
 * Describes a user document that can arrive as raw bytes, a Uri, or path and file name fields, and
 * DocumentResponse wraps one with a ResponseMessage. DocCategory is a non-nullable enum, so an
 * unset value reads as Receipt, the first member. DocumentStorageLocation lists four storage
 * places, but UserDocument has no field of that type.
 */
using System;

namespace Tally.Engage.Models
{
    public class UserDocument : BaseModel
    {
        public int DocumentID { get; set; }
        public int DocSize { get; set; }
        public byte[]? DocData { get; set; }
        public string? DocType { get; set; }
        public Uri? DocUrl { get; set; }
        public string? DocSource { get; set; }
        public string? FileName { get; set; }   
        public string? FileCode { get; set; }   
        public string? FilePath { get; set; }   
        public string? FileNotes { get; set; }   
        public DocumentCategory DocCategory { get; set; }   
        public string? DocumentPath { get; set; }
        public string? FileExtension { get; set; }
    }

    public class DocumentResponse : Response
    {
        public UserDocument Result { get; set; }
    }

    public enum DocumentCategory
    {
        Receipt,
        Invoice
    }

    public enum DocumentStorageLocation
    {
        AzureBlob,
        FileSystem,
        FileSystemApi,
        Database
    }
}
