namespace RapidRepository.TestMobileApplication.Entities
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// ContactNumbers starts as an empty list, since the pages add to it without setting it.
    /// </summary>
    public class Customer : IRapidEntity
    {
        public Customer()
        {
            ContactNumbers = new List<ContactNumber>();
        }

        public Guid Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Address Address { get; set; }
        public List<ContactNumber> ContactNumbers { get; set; }
    }
}
