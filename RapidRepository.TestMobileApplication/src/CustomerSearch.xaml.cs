/*
 * Backs the page that finds customers by text and opens one for editing. Search rejects empty
 * input; otherwise SearchCustomers queries the CustomerSearchView projection through a new
 * CustomerRepository and binds the matches to the Customers list. Tapping an entry reads the Guid
 * stored in the tapped element's Tag and passes it to the edit page as the id query value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using RapidRepository.TestMobileApplication.Entities;
using RapidRepository.TestMobileApplication.Repositories;
using RapidRepository.TestMobileApplication.View;

namespace RapidRepository.TestMobileApplication
{
    public partial class CustomerSearch : PhoneApplicationPage
    {
        public CustomerSearch()
        {
            InitializeComponent();
        }

        private void SelectCustomer(object sender, RoutedEventArgs e)
        {
            // The unboxing cast expects the element that raised the event to carry the customer's
            // Guid in Tag and throws for any other Tag value. The "id" key built below is the one
            // EditCustomer.OnNavigatedTo reads.
            Guid customerId = (Guid)(((FrameworkElement)e.OriginalSource).Tag);
            NavigationService.Navigate(new Uri("/EditCustomer.xaml?id=" + customerId.ToString(), UriKind.Relative));
        }

        private void Search(object sender, RoutedEventArgs e)
        {
            string searchText = SearchText.Text;

            if (!string.IsNullOrEmpty(SearchText.Text))
            {
                SearchCustomers(searchText);
            }
            else
            {
                Customers.ItemsSource = null;
                MessageBox.Show("You must enter at least one character into the search box");
            }
        }

        private void SearchCustomers(string searchText)
        {
            var customerList = GetCustomers(searchText);

            // When nothing matches, only a message is shown and the list keeps whatever it showed
            // before.
            if (customerList.Count == 0)
            {
                MessageBox.Show("Could not find any customers with the given search criteria, the fields searched on are FirstName, LastName and PostCode");
            }
            else
            {
                Customers.ItemsSource = null;
                SetCustomerListBoxSource(customerList);
            }
        }

        private static List<CustomerSearchView> GetCustomers(string searchText)
        {
            var customerRepository = new CustomerRepository();
            // Matching is a case-insensitive substring search on any of the three fields. For
            // example "sw1" matches post code "SW1 1AA", and "an" matches both "Andrew" and
            // "Frank".
            return customerRepository.Query<CustomerSearchView>().Where(x =>
                x.FirstName.ToLower().Contains(searchText.ToLower()) ||
                x.LastName.ToLower().Contains(searchText.ToLower()) ||
                x.PostCode.ToLower().Contains(searchText.ToLower())).ToList();
        }

        private void SetCustomerListBoxSource(List<CustomerSearchView> customerList)
        {
            if (customerList.Count > 0)
            {
                Customers.ItemsSource = customerList;
            }
            else
            {
                Customers.ItemsSource = null;
            }
        }
    }
}
