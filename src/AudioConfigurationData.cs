/*
 * Holds weakly referenced audio clips for music, stingers and sound effects as a Unity settings
 * asset, and forwards two more clips from the running game controller.
 */
using SoltaVex.Services.AssetManagement;
using UnityEngine;
using System;

[CreateAssetMenu(menuName = "Settings/Audio")]
public class AudioConfigurationData : ScriptableObject
{
	/// <summary>
	/// Header attributes only group these fields in the Unity inspector and do not change how they
	/// are serialized.
	/// </summary>
	[Header("Music")]
	[WeakReference]
	public AssetReferenceAudioClip mapScreenAmbience;

	[WeakReference]
	public AssetReferenceAudioClip bossMusic;

	[Header("Stingers")]
	[WeakReference]
	public AssetReferenceAudioClip bossFightSuccess;

	[WeakReference]
	public AssetReferenceAudioClip goalCompleteStinger;

	[WeakReference]
	public AssetReferenceAudioClip seasonCompleteStinger;

	[Header("SFX")]
	[WeakReference]
	public AssetReferenceAudioClip cashCollect;

	[WeakReference]
	public AssetReferenceAudioClip cashHittingWallet;

	[WeakReference]
	public AssetReferenceAudioClip liquorHittingWallet;

	[WeakReference]
	public AssetReferenceAudioClip hashCoinsHittingWallet;

	[WeakReference]
	public AssetReferenceAudioClip sparkleEffect;

	/// <summary>
	/// The five boss hit clips are separate fields, not a list, so each one has its own inspector
	/// slot and is read by name.
	/// </summary>
	[WeakReference]
	public AssetReferenceAudioClip bossFightHit1;

	[WeakReference]
	public AssetReferenceAudioClip bossFightHit2;

	[WeakReference]
	public AssetReferenceAudioClip bossFightHit3;

	[WeakReference]
	public AssetReferenceAudioClip bossFightHit4;

	[WeakReference]
	public AssetReferenceAudioClip bossFightHit5;

	[WeakReference]
	public AssetReferenceAudioClip buyCustomer;

	[WeakReference]
	public AssetReferenceAudioClip customerAppears;

	[WeakReference]
	public AssetReferenceAudioClip popupOpen;

	[WeakReference]
	public AssetReferenceAudioClip trunkAppears;

	[WeakReference]
	public AssetReferenceAudioClip crowBarPull;

	[WeakReference]
	public AssetReferenceAudioClip trunkPop;

	[WeakReference]
	public AssetReferenceAudioClip cardPresent;

	[WeakReference]
	public AssetReferenceAudioClip fancyCardPresent;

	[WeakReference]
	public AssetReferenceAudioClip jailPromoScreen;

	[WeakReference]
	public AssetReferenceAudioClip bustedScreen;

	[WeakReference]
	public AssetReferenceAudioClip businessUpgrade;

	[WeakReference]
	public AssetReferenceAudioClip closeMenu;

	[WeakReference]
	public AssetReferenceAudioClip openMenu;

	[WeakReference]
	public AssetReferenceAudioClip purchase;

	[WeakReference]
	public AssetReferenceAudioClip breakpointHit;

	[WeakReference]
	public AssetReferenceAudioClip breakpointMultiplier;

	[WeakReference]
	public AssetReferenceAudioClip breakpointReward;

	[WeakReference]
	public AssetReferenceAudioClip onOffButton;

	[WeakReference]
	public AssetReferenceAudioClip tvCrew;

	[WeakReference]
	public AssetReferenceAudioClip redArrow;

	[WeakReference]
	public AssetReferenceAudioClip cardHittingHUD;

	[WeakReference]
	public AssetReferenceAudioClip lunchBag;

	[WeakReference]
	public AssetReferenceAudioClip voice2;

	[WeakReference]
	public AssetReferenceAudioClip voice3;

	[WeakReference]
	public AssetReferenceAudioClip voice4;

	[WeakReference]
	public AssetReferenceAudioClip voice5;

	[WeakReference]
	public AssetReferenceAudioClip voice6;

	[WeakReference]
	public AssetReferenceAudioClip voice7;

	[WeakReference]
	public AssetReferenceAudioClip automatePopupGreyout;

	/// <summary>
	/// Unlike the fields, these two clips are not stored in this asset. Each access reads
	/// BaseGameController.instance, which must be non-null by then.
	/// </summary>
	public ResourcesReferenceAudioClip gameMusicLoop => BaseGameController.instance.gameMusicLoop;

	/// <summary>
	/// Forwards in the same way as gameMusicLoop, so the value follows whatever the controller
	/// holds at the moment it is read.
	/// </summary>
	public ResourcesReferenceAudioClip seasonTitleStinger => BaseGameController.instance.seasonTitleStinger;
}
