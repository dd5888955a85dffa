/*
 * Generic store access for persistable items of type T that are all linked as related items to one
 * root item at a fixed repository path; GetRoot creates that root the first time it is needed.
 * Each public method opens its own session and closes it in a finally block. Save and Delete run
 * inside a transaction, roll back on ObjectStoreException and rethrow it wrapped in an
 * ApplicationException. Items are looked up by name through the path StoragePath/name. Save treats
 * an empty Guid Id as a new item, so only new items are linked to the root.
 */
using EPiServer.BaseLibrary;
using EPiServer.Implementation.Serialization;
using log4net;

namespace EPiServer.WebParts.UI.Admin
{
	public class ItemFactory<T> where T : class, IItem, IPersistable
	{
		private string _storagePath;
		private readonly ILog log = LogManager.GetLogger(typeof(ItemFactory<T>));

		public ItemFactory(string storagePath)
		{
			_storagePath = storagePath;

			System.Type type = typeof (T);
			// The schema for T is registered only when the repository reports none for that type.
			if(Context.Repository.SchemaForType(type) == null)
				TypeSchemaBuilder.RegisterSchemaAndType(type.ToString(), type);
		}

		public T[] LoadAll()
		{
			LogTypeInformation();

			//Load Page with the folder name
			ISession session = Context.Current.Repository.CreateSession();
			try
			{
				IItem root = GetRoot(session);
				// Only items linked to the root are returned; an empty root gives an empty array.
				System.Collections.Generic.IList<T> related = session.RelatedItemsFrom<T>(root.Id);
				T[] items = new T[related.Count];
				related.CopyTo(items, 0);
				return items;
			}
			finally
			{
				session.Close();
			}
		}

		public T Load(string name)
		{
			LogTypeInformation();
			if (log.IsInfoEnabled)
				log.Info("15.1.1 Loading object '" + name + "'");

			// A null or empty name returns null before any session is opened, so Exists is false
			// for it.
			if (string.IsNullOrEmpty(name))
				return null;

			ISession session = Context.Current.Repository.CreateSession();
			try
			{
				return (T) session.LoadPath(StoragePath + "/" + name);
			}
			finally
			{
				session.Close();
			}
		}

		public bool Exists(string name)
		{
			// Exists loads the whole item and tests the result for null.
			return Load(name) != null;
		}

		private void LogTypeInformation()
		{
			if (log.IsInfoEnabled)
			{
				System.Type type = typeof (T);
				log.Info("15.1.1 object type '" + type.FullName + "'");
			}
		}

		public void Save(T item)
		{
			LogTypeInformation();

			// Add new item to the collection

			bool isNew = false;
			// An empty Guid marks an item that has never been saved. It gets a new Id here, and
			// after the save it is linked to the root, so existing items are not linked a second
			// time.
			if ((System.Guid)item.Id == System.Guid.Empty)
			{
				item.SetId(System.Guid.NewGuid());
				isNew = true;
			}

			ISession session = Context.Current.Repository.CreateSession();
			try
			{
				session.BeginTransaction();
				session.Save(item);
				if (isNew)
				{
					IItem root = GetRoot(session);
					session.AddRelation(root.Id, item.Id);
				}
				session.CommitTransaction();
			}
			
			catch (ObjectStoreException ex)
			{
				session.RollbackTransaction();
				throw new System.ApplicationException(string.Format("Unable to store {0}. See inner exception for details", typeof(T).ToString()), ex);
			}
			finally
			{
				session.Close();
			}
		}

		public void Delete(T item)
		{
			ISession session = Context.Current.Repository.CreateSession();
			try
			{
				session.BeginTransaction();
				// The link from the root is removed before the item itself, and both happen in the
				// same transaction.
				session.RemoveRelation(GetRoot(session).Id, item.Id);
				session.Delete(item.Id);
				session.CommitTransaction();
			}
			
			catch (ObjectStoreException ex)
			{
				session.RollbackTransaction();
				throw new System.ApplicationException(string.Format("Unable to remove {0}. See inner exception for details", typeof(T).ToString()), ex);
			}
			finally
			{
				session.Close();
			}
		}

		public IItem GetRoot(ISession session)
		{
			//Load Page with the folder name
			IItem page = session.LoadPath(StoragePath);
			//Create page if not exist
			if (page == null)
				page = session.CreatePath(StoragePath); 
			return page;
		}

		public string StoragePath
		{
			get { return _storagePath; }
		}
	}
}
