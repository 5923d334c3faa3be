/*
 * Plain data holder pairing a phone number string with its type.
 */
namespace RapidRepository.TestMobileApplication.Entities
{
    public class ContactNumber
    {
        public string Number { get; set; }
        public ContactNumberType ContactNumberType { get; set; }
    }
}
