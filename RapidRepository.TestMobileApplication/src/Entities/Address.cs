/*
 * Plain data holder for a customer's house number and post code.
 */
namespace RapidRepository.TestMobileApplication.Entities
{
    public class Address
    {
        public int HouseNumber { get; set; }
        public string PostCode { get; set; }
    }
}
