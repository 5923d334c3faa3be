/*
 * Carries a customer's id, names and post code as plain get/set properties, usable wherever an
 * IRapidView is expected.
 */
namespace RapidRepository.TestMobileApplication.View
{
	public class CustomerSearchView : IRapidView
	{
		/// <summary>
		/// Stays Guid.Empty until Id is assigned.
		/// </summary>
		private System.Guid id;
		private string firstName;
		private string lastName;
		private string postCode;
		public System.Guid Id {
			get { return id; }
			set { id = value; }
		}
		public string FirstName {
			get { return firstName; }
			set { firstName = value; }
		}
		public string LastName {
			get { return lastName; }
			set { lastName = value; }
		}
		public string PostCode {
			get { return postCode; }
			set { postCode = value; }
		}
	}
}
