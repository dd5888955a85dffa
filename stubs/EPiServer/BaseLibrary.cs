// Stand-in for the CMS host's object store (EPiServer.BaseLibrary), kept in memory for the life of
// the process. Written from the add-on's calls; it is not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace EPiServer.BaseLibrary
{
    /// <summary>
    /// An object that the store keeps under its id and finds by its name along a path.
    /// </summary>
    public interface IItem
    {
        object Id { get; }
        string Name { get; }
    }

    /// <summary>
    /// Raised by the store for a type with no schema, an id it does not hold or a closed session.
    /// </summary>
    public class ObjectStoreException : Exception
    {
        public ObjectStoreException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The fields of a registered type that the store keeps: its instance fields on every level,
    /// except those marked [NonSerialized].
    /// </summary>
    public class TypeSchema
    {
        private string _name;
        private Type _type;
        private FieldInfo[] _fields;

        internal TypeSchema(string name, Type type)
        {
            _name = name;
            _type = type;
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type level = type; level != null; level = level.BaseType)
            {
                foreach (FieldInfo field in level.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsNotSerialized)
                    {
                        fields.Add(field);
                    }
                }
            }
            _fields = fields.ToArray();
        }

        public string Name
        {
            get { return _name; }
        }

        public Type Type
        {
            get { return _type; }
        }

        internal FieldInfo[] Fields
        {
            get { return _fields; }
        }
    }

    /// <summary>
    /// Gives the repository of the current application.
    /// </summary>
    public interface IContext
    {
        Repository Repository { get; }
    }

    public static class Context
    {
        private static readonly Repository _repository = new Repository();
        private static readonly IContext _current = new ApplicationContext();

        public static Repository Repository
        {
            get { return _repository; }
        }

        public static IContext Current
        {
            get { return _current; }
        }

        private class ApplicationContext : IContext
        {
            public Repository Repository
            {
                get { return _repository; }
            }
        }
    }

    /// <summary>
    /// Holds the schemas and the committed state of the store.
    /// </summary>
    public class Repository
    {
        private readonly Dictionary<Type, TypeSchema> _schemas = new Dictionary<Type, TypeSchema>();
        private StoreState _state;
        private readonly object _rootId = Guid.NewGuid();

        internal Repository()
        {
            RegisterSchema(new TypeSchema(typeof(PathNode).ToString(), typeof(PathNode)));
            _state = new StoreState();
            _state.Put(new PathNode(_rootId, string.Empty), SchemaForType(typeof(PathNode)));
        }

        public TypeSchema SchemaForType(Type type)
        {
            lock (_schemas)
            {
                TypeSchema schema;
                return _schemas.TryGetValue(type, out schema) ? schema : null;
            }
        }

        internal void RegisterSchema(TypeSchema schema)
        {
            lock (_schemas)
            {
                if (_schemas.ContainsKey(schema.Type))
                {
                    throw new ObjectStoreException(string.Format("A schema for type '{0}' is already registered", schema.Type));
                }
                _schemas.Add(schema.Type, schema);
            }
        }

        public ISession CreateSession()
        {
            return new Session(this);
        }

        internal object RootId
        {
            get { return _rootId; }
        }

        internal object SyncRoot
        {
            get { return _schemas; }
        }

        internal StoreState State
        {
            get { return _state; }
            set { _state = value; }
        }
    }

    /// <summary>
    /// A unit of work against the store. Without a transaction each call takes effect at once;
    /// between BeginTransaction and CommitTransaction the calls work on a copy that the commit puts
    /// in place and a rollback drops.
    /// </summary>
    public interface ISession
    {
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        void Close();
        void Save(IItem item);
        void Delete(object id);
        void AddRelation(object fromId, object toId);
        void RemoveRelation(object fromId, object toId);
        IItem LoadPath(string path);
        IItem CreatePath(string path);
        IList<T> RelatedItemsFrom<T>(object id);
        IList ListRelationsFrom(object id);
    }

    internal class Session : ISession
    {
        private Repository _repository;
        private StoreState _transaction;
        private bool _closed;

        internal Session(Repository repository)
        {
            _repository = repository;
        }

        public void BeginTransaction()
        {
            lock (_repository.SyncRoot)
            {
                EnsureOpen();
                _transaction = _repository.State.Copy();
            }
        }

        public void CommitTransaction()
        {
            lock (_repository.SyncRoot)
            {
                EnsureOpen();
                if (_transaction != null)
                {
                    _repository.State = _transaction;
                    _transaction = null;
                }
            }
        }

        public void RollbackTransaction()
        {
            _transaction = null;
        }

        public void Close()
        {
            _transaction = null;
            _closed = true;
        }

        public void Save(IItem item)
        {
            TypeSchema schema = _repository.SchemaForType(item.GetType());
            if (schema == null)
            {
                throw new ObjectStoreException(string.Format("No schema is registered for type '{0}'", item.GetType()));
            }
            Run(delegate(StoreState state) { state.Put(item, schema); return null; });
        }

        public void Delete(object id)
        {
            Run(delegate(StoreState state)
            {
                state.EnsureHeld(id);
                state.Items.Remove(id);
                state.Relations.Remove(id);
                foreach (List<object> related in state.Relations.Values)
                {
                    related.RemoveAll(delegate(object to) { return to.Equals(id); });
                }
                return null;
            });
        }

        public void AddRelation(object fromId, object toId)
        {
            Run(delegate(StoreState state)
            {
                state.EnsureHeld(fromId);
                state.EnsureHeld(toId);
                state.Relations[fromId].Add(toId);
                return null;
            });
        }

        public void RemoveRelation(object fromId, object toId)
        {
            Run(delegate(StoreState state)
            {
                state.EnsureHeld(fromId);
                state.EnsureHeld(toId);
                state.Relations[fromId].Remove(toId);
                return null;
            });
        }

        public IItem LoadPath(string path)
        {
            return (IItem)Run(delegate(StoreState state)
            {
                object id = _repository.RootId;
                foreach (string segment in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    id = state.FindChild(id, segment);
                    if (id == null)
                    {
                        return null;
                    }
                }
                return state.Load(id);
            });
        }

        public IItem CreatePath(string path)
        {
            return (IItem)Run(delegate(StoreState state)
            {
                object id = _repository.RootId;
                foreach (string segment in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    object child = state.FindChild(id, segment);
                    if (child == null)
                    {
                        child = Guid.NewGuid();
                        state.Put(new PathNode(child, segment), _repository.SchemaForType(typeof(PathNode)));
                        state.Relations[id].Add(child);
                    }
                    id = child;
                }
                return state.Load(id);
            });
        }

        public IList<T> RelatedItemsFrom<T>(object id)
        {
            List<T> items = new List<T>();
            foreach (object item in ListRelationsFrom(id))
            {
                if (item is T)
                {
                    items.Add((T)item);
                }
            }
            return items;
        }

        public IList ListRelationsFrom(object id)
        {
            return (IList)Run(delegate(StoreState state)
            {
                ArrayList items = new ArrayList();
                List<object> related;
                if (state.Relations.TryGetValue(id, out related))
                {
                    foreach (object to in related)
                    {
                        items.Add(state.Load(to));
                    }
                }
                return items;
            });
        }

        private delegate object StoreAction(StoreState state);

        private object Run(StoreAction action)
        {
            lock (_repository.SyncRoot)
            {
                EnsureOpen();
                return action(_transaction != null ? _transaction : _repository.State);
            }
        }

        private void EnsureOpen()
        {
            if (_closed)
            {
                throw new ObjectStoreException("The session is closed");
            }
        }
    }

    /// <summary>
    /// The items, as copies of their schema fields, and the relations between their ids.
    /// </summary>
    internal class StoreState
    {
        internal Dictionary<object, StoredItem> Items = new Dictionary<object, StoredItem>();
        internal Dictionary<object, List<object>> Relations = new Dictionary<object, List<object>>();

        internal StoreState Copy()
        {
            StoreState copy = new StoreState();
            copy.Items = new Dictionary<object, StoredItem>(Items);
            foreach (KeyValuePair<object, List<object>> entry in Relations)
            {
                copy.Relations.Add(entry.Key, new List<object>(entry.Value));
            }
            return copy;
        }

        internal void Put(IItem item, TypeSchema schema)
        {
            object[] values = new object[schema.Fields.Length];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = schema.Fields[i].GetValue(item);
            }
            Items[item.Id] = new StoredItem(schema, values);
            if (!Relations.ContainsKey(item.Id))
            {
                Relations.Add(item.Id, new List<object>());
            }
        }

        /// <summary>
        /// A new instance, made without running a constructor, with the stored fields set.
        /// </summary>
        internal IItem Load(object id)
        {
            StoredItem stored = Items[id];
            object item = FormatterServices.GetUninitializedObject(stored.Schema.Type);
            for (int i = 0; i < stored.Values.Length; i++)
            {
                stored.Schema.Fields[i].SetValue(item, stored.Values[i]);
            }
            return (IItem)item;
        }

        internal object FindChild(object id, string name)
        {
            foreach (object to in Relations[id])
            {
                if (Load(to).Name == name)
                {
                    return to;
                }
            }
            return null;
        }

        internal void EnsureHeld(object id)
        {
            if (id == null || !Items.ContainsKey(id))
            {
                throw new ObjectStoreException(string.Format("The store holds no item with id '{0}'", id));
            }
        }
    }

    internal class StoredItem
    {
        internal readonly TypeSchema Schema;
        internal readonly object[] Values;

        internal StoredItem(TypeSchema schema, object[] values)
        {
            Schema = schema;
            Values = values;
        }
    }

    /// <summary>
    /// A plain node that CreatePath makes for a path segment.
    /// </summary>
    internal class PathNode : IItem
    {
        private object _id;
        private string _name;

        internal PathNode(object id, string name)
        {
            _id = id;
            _name = name;
        }

        public object Id
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
