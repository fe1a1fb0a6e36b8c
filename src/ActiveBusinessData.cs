/*
 * Holds the settings for one business in a season: the business and crate asset references,
 * breakpoints, and the rules and cost for buying auto-collect. `Preload` must finish before the
 * reference-backed properties are read, and `Unload` releases the same three references.
 * `doesMeetAutoCollectRequirements` checks the current user's goal and either the character or the
 * business progress. `canPurchaseAutoCollect` adds a cash check against the evaluated cost.
 */
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Seasons/Active Business Data")]
public class ActiveBusinessData : ScriptableObject
{
    public BusinessData businessData {
        get {
            return this._businessDataAssetReference.asset;
        }
    }
    public List<BusinessData.Breakpoint> breakpoints {
      get {
        return this._breakpoints;
      }
    }

    public CrateData breakpointCrateData {
        get {
            return this._breakpointCrateDataAssetReference.asset;
        }
    }

    public bool canAutoCollect {
      get {
        return this._canAutoCollect;
      }
    }

    public int autoCollectMinimumGoal {
      get {
        return this._autoCollectMinimumGoal;
      }
    }

    public EconomyEquation autoCollectCost {
      get {
        return this._autoCollectCost;
      }
    }

    public int requiredBusinessLevel {
      get {
        return this._requiredBusinessLevel;
      }
    }

    public CharacterData requiredCharacter {
      get {
        return this._requiredCharacterAssetReference.asset;
      }
    }

    public int requiredCharacterLevel {
      get {
        return this._requiredCharacterLevel;
      }
    }

    public LocalizableString requirementText {
      get {
        return this._requirementText;
      }
    }

    /// <summary>
    /// The checks run in order and stop at the first failure. A minimum goal of 0 or less skips the
    /// goal check. For example, with a minimum goal of 1000 and a current goal of 999.5, the
    /// property returns false.
    /// </summary>
    public bool doesMeetAutoCollectRequirements {
      get {
        if (!this.canAutoCollect)
          return false;
        if ((int) this._autoCollectMinimumGoal > 0 && UserData.current.goal < (double) this._autoCollectMinimumGoal)
          return false;
        // When a required character is set, only that character's level is checked. The business
        // level, built and purchased checks below are skipped entirely.
        if ((UnityEngine.Object) null != (UnityEngine.Object) this.requiredCharacter)
        {
          Character upgradeableFromData = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, (IProgressData) this.requiredCharacter, (UserProgressData) null);
          if (upgradeableFromData == null || upgradeableFromData.level < (int) this.requiredCharacterLevel)
            return false;
        }
        else
        {
          Business upgradeableFromData = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, (IProgressData) this._businessDataAssetReference.asset, (UserProgressData) null);
          // A required business level of 0 always passes, because a level is never below 0. The
          // business must still be both built and purchased.
          if (upgradeableFromData == null || upgradeableFromData.level < (int) this.requiredBusinessLevel || (!upgradeableFromData.isBuilt || !upgradeableFromData.purchased))
            return false;
        }
        return true;
      }
    }

    public bool canPurchaseAutoCollect {
      get {
        // Requirements are checked first, so the cost is evaluated only for a user who already
        // qualifies. Cash equal to the cost is enough.
        return this.doesMeetAutoCollectRequirements && (double) UserData.current.cash >= (double) this.autoCollectCost.Evaluate(null, false);
      }
    }

    [Header("Business Settings")]
    [SerializeField]
    [WeakReference]
    private AssetReferenceBusinessData _businessDataAssetReference;
    [SerializeField]
    private List<BusinessData.Breakpoint> _breakpoints;
    [SerializeField]
    [WeakReference]
    private AssetReferenceCrateData _breakpointCrateDataAssetReference;
    [Header("Auto Collect")]
    [SerializeField]
    private bool _canAutoCollect;
    [SerializeField]
    private int _autoCollectMinimumGoal;
    [SerializeField]
    [EconomyDisplay("autoCollectCost")]
    private EconomyEquation _autoCollectCost;
    [Header("Auto Collect Requirements")]
    [SerializeField]
    [Tooltip("Use 0 to disable")]
    private int _requiredBusinessLevel;
    [SerializeField]
    [Tooltip("Leave blank to disable")]
    [WeakReference]
    private AssetReferenceCharacterData _requiredCharacterAssetReference;
    [SerializeField]
    [Tooltip("Leave Required Character blank to disable")]
    private int _requiredCharacterLevel;
    [SerializeField]
    private LocalizableString _requirementText;

    /// <summary>
    /// Runs the loading through the task manager and returns a coroutine, so callers can yield on
    /// it until all three references have loaded.
    /// </summary>
    public Coroutine Preload()
    {
      return SoltaVex.Core.TaskManager.CreateTask((IEnumerator) this.PreloadCoroutine()).Start();
    }

    private IEnumerator PreloadCoroutine()
    {
      ActiveBusinessData activeBusinessData = this;
      // A reference with an empty path is skipped, so optional references left blank in the
      // inspector cause no load. The loads run one after another, not in parallel.
      if (!string.IsNullOrEmpty(activeBusinessData._businessDataAssetReference.path))
        yield return (object) activeBusinessData._businessDataAssetReference.LoadAsyncCoroutine(null);
      if (!string.IsNullOrEmpty(activeBusinessData._breakpointCrateDataAssetReference.path))
        yield return (object) activeBusinessData._breakpointCrateDataAssetReference.LoadAsyncCoroutine(null);
      if (!string.IsNullOrEmpty(activeBusinessData._requiredCharacterAssetReference.path))
        yield return (object) activeBusinessData._requiredCharacterAssetReference.LoadAsyncCoroutine(null);
    }

    /// <summary>
    /// Unloads all three references, including ones that were skipped during preload because their
    /// path was empty.
    /// </summary>
    public void Unload()
    {
      this._businessDataAssetReference.Unload();
      this._breakpointCrateDataAssetReference.Unload();
      this._requiredCharacterAssetReference.Unload();
    }
}
