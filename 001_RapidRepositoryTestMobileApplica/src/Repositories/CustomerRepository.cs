namespace RapidRepository.TestMobileApplication.Repositories
{
	/// <summary>
	/// Saves the current context right after every add, update or delete, so callers need not call
	/// SaveChanges.
	/// </summary>
	public class CustomerRepository : RapidRepository<global::RapidRepository.TestMobileApplication.Entities.Customer>
	{
		public override global::RapidRepository.TestMobileApplication.Entities.Customer Add(global::RapidRepository.TestMobileApplication.Entities.Customer entity)
		{
			global::RapidRepository.TestMobileApplication.Entities.Customer result = base.Add(entity);
			// Must follow the base call, so the change is included in this save.
			global::RapidRepository.Context.RapidContext.CurrentContext.SaveChanges();
			return result;
		}
		public override void Delete(System.Guid id)
		{
			base.Delete(id);
			global::RapidRepository.Context.RapidContext.CurrentContext.SaveChanges();
		}
		public override global::RapidRepository.TestMobileApplication.Entities.Customer Update(global::RapidRepository.TestMobileApplication.Entities.Customer entity)
		{
			global::RapidRepository.TestMobileApplication.Entities.Customer result = base.Update(entity);
			global::RapidRepository.Context.RapidContext.CurrentContext.SaveChanges();
			return result;
		}
	}
}
