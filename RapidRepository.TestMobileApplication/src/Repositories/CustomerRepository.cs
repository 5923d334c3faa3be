/*
 * Customer repository whose writes take effect at once: Add, Delete and Update each run the base
 * operation, then save the shared current context.
 */
namespace RapidRepository.TestMobileApplication.Repositories
{
	using System;
	using RapidRepository.Context;
	using RapidRepository.TestMobileApplication.Entities;

	public class CustomerRepository : RapidRepository<Customer>
	{
		public override Customer Add(Customer entity)
		{
			Customer result = base.Add(entity);
			// Saves the context shared by the whole app, so other pending changes in it are
			// committed here too.
			RapidContext.CurrentContext.SaveChanges();
			return result;
		}
		public override void Delete(Guid id)
		{
			base.Delete(id);
			RapidContext.CurrentContext.SaveChanges();
		}
		public override Customer Update(Customer entity)
		{
			Customer result = base.Update(entity);
			RapidContext.CurrentContext.SaveChanges();
			return result;
		}
	}
}
