/*
 * Runs the app in a Phone host started from the app's assembly, sends it text commands such as tap
 * and type through Execute, and asserts on the screen text that each command returns. AddCustomer
 * and Search wrap the command sequences the tests repeat. AddCustomer fills every field but the
 * first name with fixed values, so a customer it saves shows as that name, Lane and the test's
 * postcode. Cleanup quits the app and then asks a new CustomerRepository to delete each customer
 * it returns.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PhoneHost;
using RapidRepository.TestMobileApplication.Repositories;

namespace RapidRepository.TestMobileApplication.Tests
{
    /// <summary>
    /// Drives the app's pages on the phone stand-in as a person would: tap, type, read the screen.
    /// Each test's customers get a postcode of their own.
    /// </summary>
    [TestClass]
    public class CustomerPagesTests
    {
        private Phone phone;
        private string postCode;

        [TestInitialize]
        public void Initialise()
        {
            phone = Phone.Start(typeof(App).Assembly);
            // T plus the first six hex digits of a new Guid, upper-cased: seven characters such as
            // TA1B2C3, which the search test can also match in part.
            postCode = "T" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
        }

        [TestCleanup]
        public void Cleanup()
        {
            phone.Execute("quit");
            var customerRepository = new CustomerRepository();
            foreach (var customer in customerRepository.GetAll())
            {
                customerRepository.Delete(customer.Id);
            }
        }

        [TestMethod]
        public void LoadTestData_StoresOneHundredCustomers()
        {
            // Counting before the tap makes the expected total relative, so customers already
            // stored don't change the assertion.
            var before = new CustomerRepository().GetAll().Count;

            phone.Execute("tap Load test data");

            Assert.AreEqual(before + 100, new CustomerRepository().GetAll().Count);
        }

        [TestMethod]
        public void AddCustomer_Saved_EmptyFieldShowsMessageAndSavesNothing()
        {
            StringAssert.Contains(AddCustomer("Dana"), "The new customer Dana Lane has been saved successfully");

            // An empty name sends "type FirstName " with nothing after the space, and Save should
            // then refuse it.
            var screen = AddCustomer(string.Empty);

            StringAssert.Contains(screen, "First name cannot be empty");
            StringAssert.Contains(screen, "== AddCustomer");
            // Filtering on this test's postcode leaves only the Dana customer, which shows that
            // the empty-name attempt stored nothing.
            Assert.AreEqual(1, new CustomerRepository().GetAll().Count(x => x.Address.PostCode == postCode));
        }

        [TestMethod]
        public void Search_ByPartOfPostCode_FindsCustomer_EmptyTextShowsMessage()
        {
            AddCustomer("Dana");

            // Five lower-case characters, such as ta1b2 for TA1B2C3, must still find the customer,
            // so the search has to match part of the postcode whatever its case.
            StringAssert.Contains(Search(postCode.ToLowerInvariant().Substring(0, 5)), "1. Dana Lane " + postCode + " (Select)");
            StringAssert.Contains(Search(string.Empty), "You must enter at least one character into the search box");
        }

        [TestMethod]
        public void SelectResult_EditPageShowsCustomer()
        {
            AddCustomer("Dana");
            Search(postCode);

            // Selects the first row of the result list from the search above.
            var screen = phone.Execute("tap Customers 1");

            StringAssert.Contains(screen, "== EditCustomer");
            StringAssert.Contains(screen, "LastName: [Lane]");
            StringAssert.Contains(screen, "PostalCode: [" + postCode + "]");
        }

        [TestMethod]
        public void Update_SearchShowsNewName()
        {
            AddCustomer("Dana");
            Search(postCode);
            phone.Execute("tap Customers 1");
            phone.Execute("type LastName Lanes");

            StringAssert.Contains(phone.Execute("tap Update"), "The customer Dana Lanes has been updated successfully");
            StringAssert.Contains(Search(postCode), "1. Dana Lanes " + postCode);
        }

        [TestMethod]
        public void Delete_SearchNoLongerFindsCustomer()
        {
            AddCustomer("Dana");
            Search(postCode);
            phone.Execute("tap Customers 1");

            StringAssert.Contains(phone.Execute("tap Delete"), "Customer successfully deleted");
            StringAssert.Contains(Search(postCode), "Could not find any customers");
        }

        private string AddCustomer(string firstName)
        {
            phone.Execute("tap add");
            phone.Execute("type FirstName " + firstName);
            phone.Execute("type LastName Lane");
            phone.Execute("type HouseNumber 12");
            phone.Execute("type PostalCode " + postCode);
            phone.Execute("type LandLineNumber 0123");
            phone.Execute("type MobileNumber 0789");
            return phone.Execute("tap Save");
        }

        private string Search(string text)
        {
            // The lower-case tap comes before typing and the capitalised one after it, so Execute
            // has to tell the two names apart by case.
            phone.Execute("tap search");
            phone.Execute("type SearchText " + text);
            return phone.Execute("tap Search");
        }
    }
}
