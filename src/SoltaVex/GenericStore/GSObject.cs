/*
 * Holds an object's state as a string-keyed dictionary of values, lists and nested GSObjects.
 * Typed getters convert stored values with Convert.ChangeType, and SetProperty reports changes
 * through SetDirty on the GenericStore instance. List properties are stored as List<object>. A
 * per-property HashSet is built lazily by ListPropertyContains, and after that every list mutator
 * keeps it in step; until then they skip it. GetAllGSObjects walks the object graph reachable from
 * this object, using a visited flag that it resets before returning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SoltaVex.GenericStore
{
    public class GSObject {
        private Dictionary<string, object> _data;
        /// <summary>
        /// Membership cache per list property. An entry exists only once ListPropertyContains has
        /// asked for it, so other methods treat a missing entry as nothing to update.
        /// </summary>
        private Dictionary<string, HashSet<object>> _listPropertyLookup = new Dictionary<string, HashSet<object>>();
        /// <summary>
        /// Visited mark for BuildGSObjectsList. It is true only during a GetAllGSObjects walk,
        /// which keeps shared or cyclic references from being walked again.
        /// </summary>
        private bool _evaluatedForSearch;

        public GSObject() {
            data = new Dictionary<string, object>();
        }

        public Dictionary<string, object> data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }

        /// <summary>
        /// Stores the given list instance itself, without copying or converting, and bypasses
        /// SetProperty, so no SetDirty call is made; used by the parser and RemoveDuplicatesFrom.
        /// </summary>
        internal void SetListProperty(List<object> value, string listProperty)
        {
            data [listProperty] = value;
            HashSet<object> hashSet = GetHashSetForProperty(listProperty, false);
            if (hashSet != null)
            {
                hashSet.Clear();
                foreach (object item in value)
                {
                    hashSet.Add(item);
                }
            }
        }

        public void ClearListProperty(string listProperty)
        {
            // A missing property is first created as an empty List<object>, so clearing an unknown
            // key leaves an empty list behind.
            List<object> list = (!data.ContainsKey(listProperty)) ? (data[listProperty] = new List<object>()) as List<object> : (data[listProperty] as List<object>);
            list.Clear();
            HashSet<object> hashSet = GetHashSetForProperty(listProperty, false);
            if (hashSet != null)
            {
                hashSet.Clear();
            }
        }

        public void AddItemToListProperty<T>(T item, string listProperty)
        {
            // Creates the list on first use. List mutators write the dictionary directly and never
            // go through SetProperty.
            List<object> list = (!data.ContainsKey(listProperty)) ? (data[listProperty] = new List<object>()) as List<object> : (data[listProperty] as List<object>);
            list.Add(item);
            HashSet<object> hashSet = GetHashSetForProperty(listProperty, false);
            if (hashSet != null)
            {
                hashSet.Add(item);
            }
        }

        public void RemoveItemFromListProperty<T>(T item, string listProperty)
        {
            // Expects the property to already hold a List<object>.
            List<object> list = data [listProperty] as List<object>;
            list.Remove(item);
            HashSet<object> hashSet = GetHashSetForProperty(listProperty, false);
            // List.Remove drops only the first match, so the cached set keeps the item while a
            // duplicate remains; e.g. [a, a] minus a leaves [a], and a stays in the set.
            if (hashSet != null && !list.Contains(item))
            {
                hashSet.Remove(item);
            }
        }

        /// <summary>
        /// Returns a new list on each call; editing it changes nothing stored until it is written
        /// back with SetListProperty.
        /// </summary>
        public List<T> GetListProperty<T>(string listProperty) {
            return GetEnumerableForListProperty<T>(listProperty).Cast<T>().ToList();
        }

        public void SetListProperty<T>(string listProperty, List<T> list)
        {
            // A List<object> is stored as is; any other List<T> is copied into a new List<object>,
            // because the rest of the class casts the stored value to List<object>.
            data[listProperty] = (list == null || list is List<object>) ? (object)list : list.Cast<object>().ToList();
            HashSet<object> hashSet = GetHashSetForProperty(listProperty, false);
            if (hashSet != null)
            {
                hashSet.Clear();
                foreach (T item in list)
                {
                    hashSet.Add(item);
                }
            }
        }

        /// <summary>
        /// Reads a copy, replaces one element and writes the whole list back, so the stored list
        /// becomes a new List&lt;object&gt;; index must be below the current count.
        /// </summary>
        public void SetListPropertyItem<T>(string listProperty, int index, T value)
        {
            List<T> list = GetListProperty<T>(listProperty);
            list[index] = value;
            SetListProperty(listProperty, list);
        }

        /// <summary>
        /// Being an iterator, this body runs only when enumerated, so a missing key is inserted as
        /// an empty list at that moment, not at the call.
        /// </summary>
        public IEnumerable<T> GetEnumerableForListProperty<T>(string listProperty) {
            object list = data.ContainsKey(listProperty) ? data[listProperty] :(object) (data[listProperty] = new List<object>());
            foreach (object item in list as IEnumerable)
            {

                // Value-type items are converted, e.g. a long 3 from the JSON parser comes back as
                // int 3 for T = int; reference items are yielded only when assignable to T, and
                // others are skipped without error.
                if (item.GetType().IsValueType)
                {
                    yield return (T)Convert.ChangeType(item, typeof(T));
                }
                else if (typeof(T).IsAssignableFrom(item.GetType()))
                {
                    yield return (T)item;
                }
            }
            yield break;
        }

        /// <summary>
        /// With create false, a missing cache gives null. With create true, the set is seeded from
        /// the current list, creating an empty list if the key is absent.
        /// </summary>
        private HashSet<object> GetHashSetForProperty(string listProperty, bool create) {
            if (!_listPropertyLookup.ContainsKey(listProperty)) {
                if (create) {
                    List<object> list = (data.ContainsKey(listProperty) ? data[listProperty] : (data[listProperty] = new List<object>())) as List<object>;
                    _listPropertyLookup.Add(listProperty, new HashSet<object>(list));
                } else {
                    return null;
                }
            }

            return _listPropertyLookup[listProperty];
        }

        public bool ListPropertyContains<T>(T value, string listProperty)
        {
            // The only caller that creates the cache, so the first call copies the whole list and
            // later calls are hash lookups.
            HashSet<object> hashSet = GetHashSetForProperty(listProperty, true);
            return hashSet.Contains(value);
        }

        /// <summary>
        /// A stored value is converted, e.g. a stored long 5 read as int gives 5. A missing key is
        /// written back as default(T) through SetProperty, which calls SetDirty.
        /// </summary>
        public T GetProperty<T>(string key) {
            T result;
            object value = null;
            bool hasValue = data.TryGetValue(key, out value);

            if (hasValue) {
                result = (T)Convert.ChangeType(value, typeof(T));
            } else {
                result = default(T);
                this.SetProperty (result, key);
            }
            return result;
        }

        public T GetProperty<T>(Func<T> defaultValueConstructor, string key) {
            T result;
            result = default(T);

            object value = null;
            bool hasValue = data.TryGetValue(key, out value);

            if (hasValue) {
                result = (T)Convert.ChangeType(value, typeof(T));
            }

            // The null test also replaces a stored null; for value types it never holds, so only a
            // missing key runs the constructor.
            if (!hasValue || (hasValue && result == null))
            {
                T valueToSet = defaultValueConstructor.Invoke();
                this.SetProperty (valueToSet, key);
                result = valueToSet;
            }

            return result;
        }

        /// <summary>
        /// Only a missing key is replaced by defaultValue and saved; a present key always goes
        /// through Convert.ChangeType.
        /// </summary>
        public T GetProperty<T>(T defaultValue, string key) {
            T result;
            object value = null;
            bool hasValue = data.TryGetValue(key, out value);

            if (hasValue) {
                result = (T)Convert.ChangeType(value, typeof(T));
            } else {
                this.SetProperty (defaultValue, key);
                result = defaultValue;
            }
            return result;
        }

        /// <summary>
        /// The old value is converted to T before comparing, so storing int 5 over a stored long 5
        /// counts as unchanged. The value is written either way, and the return says whether
        /// SetDirty was called.
        /// </summary>
        public bool SetProperty<T>(T value, string key) {
            bool changed = false;
            if (!data.ContainsKey(key) || !EqualityComparer<T>.Default.Equals((T)Convert.ChangeType(data[key],typeof(T)), value)) {
                GenericStore.instance.SetDirty (this);
                changed = true;
            }

            data [key] = value;
            return changed;
        }

        /// <summary>
        /// Resets the flags set during the walk so a later call can visit the objects again. The
        /// result lists each reachable object once, this one first, in depth-first order.
        /// </summary>
        public IEnumerable<GSObject> GetAllGSObjects() {
            IEnumerable<GSObject> allGSObjects = Enumerable.Empty<GSObject>();

            BuildGSObjectsList (ref allGSObjects);

            foreach (GSObject gsObject in allGSObjects) {
                gsObject._evaluatedForSearch = false;
            }
            return allGSObjects;
        }

        /// <summary>
        /// Only direct values and the elements of List&lt;object&gt; values are searched; GSObjects
        /// inside other containers or deeper nested lists are not reached.
        /// </summary>
        private void BuildGSObjectsList(ref IEnumerable<GSObject> allGSObjects) {
            this._evaluatedForSearch = true;
            allGSObjects = allGSObjects.Concat(Enumerable.Repeat (this, 1));

            IEnumerable<object> allDataValues = 
                data.Values.Select(value => value as object)
                .Concat(data.Values.Where(value => value is List<object>).Select(value => value as List<object>).SelectMany(list => list as IEnumerable<object>));

            var allGSObjectValues = allDataValues.Where(value => value is GSObject).Select(value => value as GSObject);
            foreach (GSObject val in allGSObjectValues) {
                if (!val._evaluatedForSearch) {
                    val.BuildGSObjectsList (ref allGSObjects);
                }
            }
        }

        /// <summary>
        /// Empty hooks for subclasses; this class never calls them itself.
        /// </summary>
        public virtual void AfterLoad() { }
        public virtual void BeforeSave() { }
        public virtual void Clean() { }

        /// <summary>
        /// Keeps the first of each group of duplicates. j runs from the end down to i+1, so
        /// RemoveAt never shifts unvisited items. Example: [1, 2, 1, 1] loses index 3, then index
        /// 2, and becomes [1, 2], with onInvalid called for each removed item.
        /// </summary>
        protected void RemoveDuplicatesFrom<T>(string listProperty, System.Func<T,T,bool> isDuplicateTest, System.Action<T> onInvalid) {
            List<T> list = GetListProperty<T>(listProperty);
            for (int i = 0; i < list.Count; i++) {
                for (int j = list.Count-1; j > i; j--) {
                    if (isDuplicateTest(list[i], list [j])) {
                        if (onInvalid != null) {
                            onInvalid (list [j]);
                        }
                        list.RemoveAt (j);
                    }
                }
            }

            // Copied into a List<object> because the internal SetListProperty stores the list
            // itself; that call also refreshes any cached set.
            List<object> listConvert = new List<object> ();
            for (int i = 0; i < list.Count; i++) {
                listConvert.Add (list[i]);
            }

            SetListProperty(listConvert, listProperty);
        }

    }
}
