/*
 * Backs the page that creates a customer from form input. The save handler first runs Validate.
 * Only when every check passes does it build a Customer with an Address and one landline and one
 * mobile ContactNumber, add it through a new CustomerRepository, confirm with a message and return
 * to the main page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using RapidRepository.TestMobileApplication.Entities;
using RapidRepository.TestMobileApplication.Repositories;

namespace RapidRepository.TestMobileApplication
{
    public partial class AddCustomer : PhoneApplicationPage
    {
        public AddCustomer()
        {
            InitializeComponent();
        }

        private void SaveCustomer(object sender, RoutedEventArgs e)
        {
            if (Validate())
            {
                var customerRepository = new CustomerRepository();
                // int.Parse cannot throw here because Validate has already required int.TryParse
                // to succeed on the same text. For example "12" passes, while "12a" or
                // "99999999999" (beyond Int32) is rejected before this point.
                Customer customerModel = new Customer()
                {
                    FirstName = FirstName.Text,
                    LastName = LastName.Text,
                    Address = new Address()
                    {
                        HouseNumber = int.Parse(HouseNumber.Text),
                        PostCode = PostalCode.Text
                    },
                };

                // One landline and one mobile number are added. EditCustomer later looks up each
                // type with Single, which throws if a customer has none or several of a type.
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

                customerRepository.Add(customerModel);

                MessageBox.Show(string.Format("The new customer {0} {1} has been saved successfully", FirstName.Text, LastName.Text), "Success", MessageBoxButton.OK);

                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Checks run top to bottom and return at the first failure, so the user sees one message
        /// at a time. Text made only of spaces is not empty, so it passes every check except the
        /// house number parse.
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
