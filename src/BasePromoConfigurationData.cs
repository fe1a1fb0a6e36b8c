/*
 * Keeps a serialized list of asset references to promo data and looks entries up by the referenced
 * asset's reference name, by list position, or by exact type plus a predicate. Adding rejects a
 * reference whose name is already present, so names stay unique within the list. Enumeration and
 * GetAllPromoData return each entry's asset in list order. PreloadAssets runs one coroutine that
 * loads the referenced assets one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Core;
using Debug = SoltaVex.Core.Debug;

public class BasePromoConfigurationData : ScriptableObject, IEnumerable
{
    [SerializeField, WeakReference] protected List<AssetReferencePromoData> _promoData = new List<AssetReferencePromoData>();

    public BasePromoConfigurationData()
    {
        // Empty constructor
    }

    public Coroutine PreloadAssets()
    {
        return TaskManager.CreateTask(PreloadAssetsCoroutine()).Start();
    }

    public bool AddPromoData(AssetReferencePromoData reference)
    {
        var didAdd = false;
        AssetReferencePromoData foundAsset = null;
        // Besides finding a duplicate by reference name, the lambda stores the match in foundAsset
        // so the error can name both promos; entries with a null asset never match, and
        // reference.asset must be non-null.
        var existingReference = _promoData.Find(match => 
        {
            var result = match.asset != null && match.asset.referenceName == reference.asset.referenceName;
            if (result)
            {
                foundAsset = match;
            }
            return result;
        });
        if (existingReference == null)
        {
            didAdd = true;
            _promoData.Add(reference);
        }
        else
        {
            // On a duplicate the list is left unchanged and false is returned.
            Debug.LogErrorFormat("Promo {0} has the same reference name as {1} ({2}) ", reference.asset, foundAsset.asset, reference.asset.referenceName);
        }
        return didAdd;
    }

    public bool RemovePromoData(PromoData promoData)
    {
        var didRemove = false;
        // Matches by reference name, not by object, and removes only the first match.
        var assetReference = _promoData.Find(match => match.asset != null && match.asset.referenceName == promoData.referenceName);
        if (assetReference != null)
        {
            didRemove = true;
            _promoData.Remove(assetReference);
        }
        return didRemove;
    }

    public bool ContainsPromo(PromoData promoData)
    {
        foreach (var promoDataAssetReference in _promoData)
        {
            // Compares against the asset object itself, unlike RemovePromoData, which compares
            // names.
            if (promoData == promoDataAssetReference.asset)
            {
                return true;
            }
        }
        return false;
    }

    public List<PromoData> GetAllPromoData()
    {
        var all = new List<PromoData>();
        foreach (var promoDataAssetReference in _promoData)
        {
            // Entries with an unset asset add a null here.
            all.Add(promoDataAssetReference.asset);
        }
        return all;
    }

    public PromoData GetPromoData(string referenceName)
    {
        var result = _promoData.Find(match => match.asset != null && match.asset.referenceName == referenceName);
        return result != null ? result.asset : null;
    }

    public T GetPromoData<T>(string referenceName) where T : PromoData
    {
        // Goes through the predicate overload, so only assets whose runtime type is exactly T are
        // searched.
        return GetPromoData<T>(match => match.referenceName == referenceName);
    }

    public PromoData GetPromoData(int id)
    {
        PromoData foundData = null;
        // id is a list index: with three entries, ids 0 to 2 return an asset, and 3 logs an error
        // and returns null.
        if (_promoData.Count > id)
        {
            foundData = _promoData[id].asset;
        }
        else
        {
            Debug.LogError("Attempting to retrieve invalid global promo id " + id);
        }
        return foundData;
    }

    public T GetPromoData<T>(System.Predicate<T> predicate) where T : PromoData
    {
        // Uses an exact type check, so subclasses of T are skipped; the predicate then sees only
        // these matches.
        var matches = _promoData.FindAll(match => match.asset != null && match.asset.GetType() == typeof(T));
        var result = matches.Find(match => predicate(match.asset as T));
        return result != null ? result.asset as T : null;
    }

    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<PromoData> GetEnumerator()
    {
        foreach (var promoDataAssetReference in _promoData)
        {
            yield return promoDataAssetReference.asset;
        }
    }

    private System.Collections.IEnumerator PreloadAssetsCoroutine()
    {
        foreach(var promoData in _promoData)
        {
            // Each load is yielded before the next starts, so assets load in list order.
            yield return TaskManager.CreateTask(promoData.LoadAsyncCoroutine()).Start();
        }
    }
}
