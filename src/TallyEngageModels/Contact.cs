/*
 * Holds one contact person's details for a customer, and CustomerDetails keeps a list of these.
 * Its Id is a 32-bit int, not the long Id of BaseEntity, and both flags default to false.
 */
namespace Tally.Engage.Models
{
    public class Contact
    {
        public int Id { get; set; }
        public string? Name { get; set; }
        public string? NameAlt { get; set; }
        public string? CustomerType { get; set; }
        public string? JobTitle { get; set; }
        public string? MobileNo { get; set; }
        public string? PhoneNo { get; set; }
        public bool HasBilling { get; set; }
        public bool IsMainContact { get; set; }
        public string? ContactType { get; set; }
        public string? Address { get; set; }

    }
}
