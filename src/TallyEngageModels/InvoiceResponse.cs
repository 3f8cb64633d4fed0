/*
 * Wraps an optional Invoice with the ResponseMessage inherited from Response.
 */
namespace Tally.Engage.Models
{
    public class InvoiceResponse : Response
    {
        public Invoice? Result { get; set; }
    }
    
}
