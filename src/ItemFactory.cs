/*
 * Generic access to items stored under one repository path. Each item is related from a root node
 * at StoragePath and can be reached by path as StoragePath + "/" + Name. Every operation opens its
 * own session and closes it in finally. Save and Delete run in a transaction; on
 * ObjectStoreException it is rolled back and an ApplicationException is thrown. The root node is
 * created on demand, and the static constructor registers the schema for T once per closed generic
 * type before first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EPiServer.BaseLibrary;
using log4net;
using EPiServer.Implementation.Serialization;

public class ItemFactory<T> where T : IItem, IPersistable
{
    private string _storagePath = null;
    private readonly ILog log = LogManager.GetLogger(typeof(ItemFactory<T>));

    public ItemFactory(string storagePath)
    {
        _storagePath = storagePath;
    }

    static ItemFactory()
    {
        Type itemType = typeof(T);
        TypeSchemaBuilder.RegisterSchemaAndType(itemType.ToString(), itemType);
    }

    public T[] LoadAll()
    {
        LogTypeInformation();
        ISession session = Context.Current.Repository.CreateSession();
        try
        {
            IItem root = GetRoot(session);
            // Items are listed through the relations from the root, not by path.
            IList related = session.ListRelationsFrom(root.Id);

            T[] retval = new T[related.Count];
            related.CopyTo(retval, 0);
            return retval;
        }
        finally
        {
            session.Close();
        }
    }

    public T Load(string name)
    {
        LogTypeInformation();
        if (log.IsInfoEnabled) log.Info(string.Format("15.1.1 Loading object '{0}'", name));
        ISession session = Context.Current.Repository.CreateSession();
        try
        {
            // Exists relies on this returning null for a name that has no stored item.
            return (T) session.LoadPath(StoragePath + "/" + name);
        }
        finally
        {
            session.Close();
        }
    }

    public bool Exists(string name)
    {
        return Load(name) != null;
    }

    private void LogTypeInformation()
    {
        if (log.IsInfoEnabled)
        {
            Type itemType = typeof(T);
            log.Info(string.Format("15.1.1 object type '{0}'", itemType.FullName));
        }
    }

    public void Save(T item)
    {
        LogTypeInformation();
        bool newItem = false;
        // Guid.Empty marks a new item: it receives a fresh Guid before saving, and only new items
        // are related to the root, so saving again adds no second relation.
        if ((Guid)item.Id == Guid.Empty)
        {
            item.SetId(Guid.NewGuid());
            newItem = true;
        }

        ISession session = Context.Current.Repository.CreateSession();
        try
        {
            session.BeginTransaction();
            session.Save(item);
            if (newItem)
            {
                IItem root = GetRoot(session);
                session.AddRelation(root.Id, item.Id);
            }
            session.CommitTransaction();
        }
        catch (ObjectStoreException ex)
        {
            session.RollbackTransaction();
            throw new ApplicationException(string.Format("Unable to store {0}. See inner exception for details", typeof(T).ToString()), ex);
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
            // The relation from the root is removed before the item itself, inside the same
            // transaction.
            session.RemoveRelation(GetRoot(session).Id, item.Id);
            session.Delete(item.Id);
            session.CommitTransaction();
        }
        catch (ObjectStoreException ex)
        {
            session.RollbackTransaction();
            throw new ApplicationException(string.Format("Unable to remove {0}. See inner exception for details", typeof(T).ToString()), ex);
        }
        finally
        {
            session.Close();
        }
    }

    public IItem GetRoot(ISession session)
    {
        // Creates the path node the first time it is needed; when called from Save, this runs
        // inside that open transaction.
        IItem root = session.LoadPath(StoragePath);
        if (root == null)
        {
            root = session.CreatePath(StoragePath);
        }
        return root;
    }

    #region Properties

    public string StoragePath
    {
        get { return _storagePath; }
    }
    #endregion
}
