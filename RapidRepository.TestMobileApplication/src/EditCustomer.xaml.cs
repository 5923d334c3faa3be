/*
 * Backs the page that shows one stored customer and lets the user update or delete it. On arrival
 * the "id" query value is parsed and LoadCustomer fills the text boxes from the repository,
 * including the CustomerId box. That box's text is where the page keeps the Guid that
 * UpdateCustomer and DeleteCustomer parse back. Update builds a whole Customer from the form under
 * that Id and passes it to the repository's Update. Delete removes by Id. Both then return to the
 * main page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using RapidRepository.TestMobileApplication.Entities;
using RapidRepository.TestMobileApplication.Repositories;

namespace RapidRepository.TestMobileApplication
{
    public partial class EditCustomer : PhoneApplicationPage
    {
        public EditCustomer()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            IDictionary<string,string> info = NavigationContext.QueryString;

            // Single throws if the query string has no "id" key, and the Guid constructor throws
            // if the value is not a well-formed Guid string. CustomerSearch.SelectCustomer
            // supplies this value.
            LoadCustomer(new Guid(info.Where(x => x.Key == "id").Single().Value));

            base.OnNavigatedTo(e);
        }

        private void LoadCustomer(Guid customerId)
        {
            var customerRepository = new CustomerRepository();

            Customer model = customerRepository.GetById(customerId);

            CustomerId.Text = model.Id.ToString();
            FirstName.Text = model.FirstName;
            LastName.Text = model.LastName;
            HouseNumber.Text = model.Address.HouseNumber.ToString();
            PostalCode.Text = model.Address.PostCode;
            // Single requires exactly one landline and exactly one mobile number. AddCustomer and
            // the MainPage test data each store one of each, and a customer with none or two of a
            // type makes this line throw.
            LandLineNumber.Text = model.ContactNumbers.Where(x => x.ContactNumberType == ContactNumberType.Landline).Single().Number;
            MobileNumber.Text = model.ContactNumbers.Where(x => x.ContactNumberType == ContactNumberType.Mobile).Single().Number;
        }

        private void UpdateCustomer(object sender, RoutedEventArgs e)
        {
            if (Validate())
            {
                var customerRepository = new CustomerRepository();
                // A fresh Customer is built from the form, keyed by the Guid text in CustomerId,
                // rather than changing the object loaded earlier. int.Parse cannot throw because
                // Validate has just accepted the same text with int.TryParse.
                Customer customerModel = new Customer()
                {
                    Id = new Guid(CustomerId.Text),
                    FirstName = FirstName.Text,
                    LastName = LastName.Text,
                    Address = new Address()
                    {
                        HouseNumber = int.Parse(HouseNumber.Text),
                        PostCode = PostalCode.Text
                    },
                };
                customerModel.ContactNumbers.Add(new ContactNumber()
                {
                    Number = LandLineNumber.Text,
                    ContactNumberType = ContactNumberType.Landline,

                });
                customerModel.ContactNumbers.Add(new ContactNumber()
                {
                    Number = MobileNumber.Text,
                    ContactNumberType = ContactNumberType.Mobile,
                });

                customerRepository.Update(customerModel);

                MessageBox.Show(string.Format("The customer {0} {1} has been updated successfully", FirstName.Text,LastName.Text),"Success", MessageBoxButton.OK);

                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Deletes at once without a confirmation and without running Validate, since only the Id
        /// text is needed.
        /// </summary>
        private void DeleteCustomer(object sender, RoutedEventArgs e)
        {
            var customerRepository = new CustomerRepository();
            customerRepository.Delete(new Guid(CustomerId.Text));

            MessageBox.Show("Customer successfully deleted");

            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Same checks in the same order as AddCustomer.Validate, returning at the first failure
        /// with a single message.
        /// </summary>
        private bool Validate()
        {
            if (string.IsNullOrEmpty(FirstName.Text))
            {
                MessageBox.Show("First name cannot be empty");
                return false;
            }
            if (string.IsNullOrEmpty(LastName.Text))
            {
                MessageBox.Show("Last name cannot be empty");
                return false;
            }
            int houseNumber;
            if (string.IsNullOrEmpty(HouseNumber.Text) || !int.TryParse(HouseNumber.Text, out houseNumber))
            {
                MessageBox.Show("House number requires an integer");
                return false;
            }
            if (string.IsNullOrEmpty(PostalCode.Text))
            {
                MessageBox.Show("PostCode cannot be empty");
                return false;
            }
            if (string.IsNullOrEmpty(LandLineNumber.Text))
            {
                MessageBox.Show("Landline number cannot be empty");
                return false;
            }
            if (string.IsNullOrEmpty(MobileNumber.Text))
            {
                MessageBox.Show("MobileNumber cannot be empty");
                return false;
            }
            return true;
        }
    }
}
