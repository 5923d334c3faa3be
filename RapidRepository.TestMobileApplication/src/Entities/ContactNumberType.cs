/*
 * The two kinds of phone number: landline or mobile.
 */
namespace RapidRepository.TestMobileApplication.Entities
{
    public enum ContactNumberType
    {
        Landline,
        Mobile
    }
}
