/*
 * Backs the main page, which navigates to the add and search pages and can fill the repository
 * with generated test customers. The constructor eager-loads Customer into the EntityCache and
 * registers the CustomerSearchView projection that CustomerSearch later queries. The test-data
 * region picks names and post codes at random from fixed arrays. It builds customers with the same
 * shape the add page produces: an address plus one landline and one mobile number.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using RapidRepository.TestMobileApplication.Entities;
using RapidRepository.TestMobileApplication.Repositories;
using RapidRepository.TestMobileApplication.View;
using RapidRepository.Cache;

namespace RapidRepository.TestMobileApplication
{
    public partial class MainPage : PhoneApplicationPage
    {
        // Constructor
        public MainPage()
        {
            InitializeComponent();

            EntityCache.EagerLoad<Customer>();

            // The projection copies FirstName, LastName and the nested Address.PostCode into a
            // flat view, which is why CustomerSearch can match on post code directly.
            RapidRepository<Customer>.AddView<CustomerSearchView>(x => new CustomerSearchView 
            { 
                FirstName = x.FirstName, 
                LastName = x.LastName, 
                PostCode = x.Address.PostCode
            }).AddFilter(x => x.FirstName.Contains("a"));
        }

        private void AddCustomer(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/AddCustomer.xaml", UriKind.Relative));
        }

        private void CustomerSearch(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/CustomerSearch.xaml", UriKind.Relative));
        }

        private void LoadTestData(object sender, RoutedEventArgs e)
        {
            LoadRandomCustomers();
        }

        #region Test Data

        /// <summary>
        /// There are 26 first names, 21 last names and 8 post codes. Indices are drawn within each
        /// array's current length, so the arrays can change size without touching CreateCustomer.
        /// </summary>
        private static string[] firstNames = new string[] {"Andrew", "Bill", "Christopher", "David", "Edward", "Frank",
                "Gilly", "Harold", "Ian", "John", "Kevin", "Lee", "Michael", "Neil", "Owen", "Peter", "Quentin", "Robin", "Sean", "Thomas", "Una", "Victoria", "Wayne", "Xavier", "Yachin", "Zane"};

        private static string[] lastNames = new string[] {"Atkins", "Bennet", "Cowley", "Davidson", "Ealing", "Fox", "Green", "Harrison", "Ince", "Jonas", "King", "Lane",
                "McDougal", "Noble", "O'Neil", "Peterson", "Riven", "Shilton", "Thornton", "Valance", "Winters"};

        private static string[] postCodes = new string[] { "SW1 1AA", "RH55 2EE", "TF22 123", "YT5 3FD", "R1 4DE", "5TY PDD", "QZ1 3XD", "5T6 HGF" };

        // One generator for every customer: generators made in a tight loop share a time seed.
        private static Random random = new Random();

        private void LoadRandomCustomers()
        {
            var customerRepository = new CustomerRepository();

            // Adds 100 customers one at a time through a single repository instance.
            for (int i = 0; i < 100; i++)
            {
                customerRepository.Add(CreateCustomer());
            }
        }

        /// <summary>
        /// random.Next(0, Length) excludes the upper bound, so indices run from 0 to Length - 1.
        /// random.Next() yields 0 to Int32.MaxValue - 1, so phone numbers are decimal strings of up
        /// to 10 digits.
        /// </summary>
        private static Customer CreateCustomer()
        {
            // Unlike AddCustomer, this sets Id itself with Guid.NewGuid and creates the
            // ContactNumbers list explicitly. HouseNumber takes any value from random.Next, e.g.
            // 1804289383, which still fits an int and so passes EditCustomer's house number check.
            Customer customer = new Customer()
            {
                FirstName = GetFirstName(random.Next(0, firstNames.Length)),
                LastName = GetLastName(random.Next(0, lastNames.Length)),
                Id = Guid.NewGuid(),
                Address = new Address()
                {
                    PostCode = GetPostCode(random.Next(0,postCodes.Length)),
                    HouseNumber = random.Next()
                },
                ContactNumbers = new System.Collections.Generic.List<ContactNumber>()
            };

            // One landline and one mobile, matching the Single lookups in
            // EditCustomer.LoadCustomer.
            customer.ContactNumbers.Add(new ContactNumber()
            {
                Number = random.Next().ToString(),
                ContactNumberType = ContactNumberType.Landline,

            });

            customer.ContactNumbers.Add(new ContactNumber()
            {
                Number = random.Next().ToString(),
                ContactNumberType = ContactNumberType.Mobile,
            });

            return customer;
        }

        /// <summary>
        /// The index must be 0 to Length - 1, or the array access throws IndexOutOfRangeException.
        /// The same holds for GetLastName and GetPostCode.
        /// </summary>
        private static string GetFirstName(int index)
        {
            return firstNames[index];
        }

        private static string GetLastName(int index)
        {
            return lastNames[index];
        }

        private static string GetPostCode(int index)
        {
            return postCodes[index];
        }

        #endregion
    }
}
