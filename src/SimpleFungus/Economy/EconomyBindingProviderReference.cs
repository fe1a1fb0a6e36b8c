/*
 * A serializable handle, owned by an Economy asset, that names a binding provider by integer ID
 * and type and links at runtime to a live provider and EconomyService. Create builds the instance
 * and hides it from the hierarchy, and Bind and Unbind set or clear the runtime pair while raising
 * onBound and onUnbound. Only the economy, the ID and the type name are serialized: the Type is
 * rebuilt from its assembly-qualified name after deserialization, while the bound provider and
 * service are runtime-only.
 */
using System;
using UnityEngine;

    public class EconomyBindingProviderReference : ScriptableObject, ISerializationCallbackReceiver
    {

        public event Action<EconomyBindingProviderReference> onBound;
        public event Action<EconomyBindingProviderReference> onUnbound;

        public Economy economy
        {
            get { return _economy; }
        }

        public int providerID
        {
            get { return _providerID; }
        }

        /// <summary>
        /// Not serialized itself; it is restored from _providerTypeName in OnAfterDeserialize and
        /// written back in OnBeforeSerialize.
        /// </summary>
        public Type providerType { get; private set; }

        public IEconomyBindingProvider boundProvider
        {
            get { return _boundProvider; }
        }

        public EconomyService service
        {
            get { return _service; }
        }

        public bool isBound
        {
            // True only after Bind was given both a non-null service and a non-null provider;
            // Unbind makes it false again.
            get { return _service != null && _boundProvider != null; }
        }

        [SerializeField] private Economy _economy;
        [SerializeField] private int _providerID;
        [SerializeField] private string _providerTypeName;

        private IEconomyBindingProvider _boundProvider;
        private EconomyService _service;

        public static EconomyBindingProviderReference Create(string name, int providerID, Type providerType, Economy economy)
        {
            EconomyBindingProviderReference reference = CreateInstance<EconomyBindingProviderReference>();
            reference.name = name;
            reference._providerID = providerID;
            // Only the runtime Type is set here; the stored name string is filled in by the next
            // OnBeforeSerialize.
            reference.providerType = providerType;
            reference._economy = economy;
            reference.hideFlags = HideFlags.HideInHierarchy;
            return reference;
        }

        public void Bind(EconomyService service, IEconomyBindingProvider provider)
        {
            _service = service;
            _boundProvider = provider;
            if (onBound != null)
            {
                // Handlers run after both fields are assigned, so they can already read
                // boundProvider and service.
                onBound(this);
            }
        }

        public void Unbind()
        {
            if (onUnbound != null)
            {
                // onUnbound fires before the fields are cleared, so handlers still see the
                // outgoing provider and service.
                onUnbound(this);
            }
            _service = null;
            _boundProvider = null;
        }

        public void OnBeforeSerialize()
        {
            // When providerType is null (for example, the stored name no longer resolves), the
            // stored name is kept as it is.
            if (providerType != null)
            {
                _providerTypeName = providerType.AssemblyQualifiedName;
            }

        }

        public void OnAfterDeserialize()
        {
            // Type.GetType returns null when the stored name no longer resolves to a loaded type,
            // which leaves providerType null.
            providerType = Type.GetType(_providerTypeName);
        }
    }
