/*
 * Response is the base for typed replies, and each subclass in these models adds a Result.
 * Response carries one ResponseMessage, while ValidationResponse carries a sequence of them. Each
 * message has a severity, a code and text, and an unset MessageType reads as Success, the first
 * enum member.
 */
using System.Collections.Generic;

namespace Tally.Engage.Models
{
    public class Response
    {
        public ResponseMessage? ResponseMessage { get; set; }
    }

    public class ValidationResponse
    {
        public IEnumerable<ResponseMessage>? ResponseMessages { get; set; }
    }

    public class ResponseMessage
    {
       
        public ResponseMessageType MessageType { get; set; }
        public string? Code { get; set; }
        public string? Message { get; set; }
    }
}
