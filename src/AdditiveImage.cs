/*
 * A UI Image that renders through its own copy of the material, with an extra colour written to
 * the copy's "_AdditiveColor" shader property. Setting additiveColor marks the material dirty, so
 * the next UI rebuild calls GetModifiedMaterial, which drops the old copy and makes a fresh one.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdditiveImage : Image
{
    [SerializeField] private Color _additiveColor;

    private Material _modifiedMaterial;

    public Color additiveColor
    {
        get => _additiveColor;
        set
        {
            if (value == _additiveColor) { return; }
            _additiveColor = value;
            SetMaterialDirty();
        }
    }

    public override Material GetModifiedMaterial(Material baseMaterial)
    {
        DestroyModifiedMaterial();
        _modifiedMaterial = Instantiate(base.GetModifiedMaterial(baseMaterial));
        _modifiedMaterial.SetColor("_AdditiveColor", _additiveColor);
        return _modifiedMaterial;
    }

    protected override void OnDestroy()
    {
        DestroyModifiedMaterial();
        base.OnDestroy();
    }

    private void DestroyModifiedMaterial()
    {
        if (_modifiedMaterial == null) { return; }
        // Destroy is deferred and works only in play mode, so edit-mode rebuilds use
        // DestroyImmediate.
        if (Application.isPlaying) { Destroy(_modifiedMaterial); }
        else { DestroyImmediate(_modifiedMaterial); }
        _modifiedMaterial = null;
    }
}
