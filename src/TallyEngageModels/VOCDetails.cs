/*
 * VOC details for a party: name, project, unit number and two URLs. VOCDetailsResponse wraps these
 * with a ResponseMessage.
 */
namespace Tally.Engage.Models
{
    public class VOCDetails : BaseModel
    {
        public string? PartyName { get; set; }
        public string? Project { get; set; }
        public string? UnitNumber { get; set; }
        public string? VOCURL { get; set; }
        public string? SubmitURL { get; set; }
        
    }

    public class VOCDetailsResponse : Response
    {
        public VOCDetails Result { get; set; }
    }
}
