/*
 * Holds four injected texture-loading delegates, for character, equipment, item and chat stamp
 * thumbnails, and exposes each through a Load method that forwards the id and callback unchanged.
 * Whether and when onLoad runs is decided by the supplied delegate, not here.
 */
using System;
using UnityEngine;

public class PresentThumbnailTexturesLoader
{
	/// <summary>
	/// Each callback receives the id alongside the texture, letting one handler serve many pending
	/// requests and tell their results apart.
	/// </summary>
	private readonly Action<ulong,Action<ulong,Texture2D>> CharacterThumbnailTextureLoader;
	private readonly Action<ulong,Action<ulong,Texture2D>> EquipmentThumbnailTextureLoader;
	private readonly Action<ulong,Action<ulong,Texture2D>> ItemThumbnailTextureLoader;
	
	private readonly Action<ulong,Action<ulong,Texture2D>> ChatStampThumbnailTextureLoader;
	
	public PresentThumbnailTexturesLoader (
		Action<ulong,Action<ulong,Texture2D>> characterThumbnailTextureLoader,
		Action<ulong,Action<ulong,Texture2D>> equipmentThumbnailTextureLoader,
		Action<ulong,Action<ulong,Texture2D>> itemThumbnailTextureLoader,
		Action<ulong,Action<ulong,Texture2D>> chatStampThumbnailTextureLoader)
	{
		// Delegates are stored as given without null checks; a null one throws
		// NullReferenceException only when its Load method is called.
		CharacterThumbnailTextureLoader = characterThumbnailTextureLoader;
		EquipmentThumbnailTextureLoader = equipmentThumbnailTextureLoader;
		ItemThumbnailTextureLoader = itemThumbnailTextureLoader;
		
		ChatStampThumbnailTextureLoader = chatStampThumbnailTextureLoader;
	}
	
	public void LoadCharacterThumbnailTexture (ulong characterId, Action<ulong, Texture2D> onLoad)
	{
		CharacterThumbnailTextureLoader (characterId, onLoad);
	}
	
	public void LoadEquipmentThumbnailTexture (ulong equipmentId, Action<ulong, Texture2D> onLoad)
	{
		EquipmentThumbnailTextureLoader (equipmentId, onLoad);
	}
	
	public void LoadItemThumbnailTexture (ulong itemId, Action<ulong, Texture2D> onLoad)
	{
		ItemThumbnailTextureLoader (itemId, onLoad);
	}
	
	public void LoadChatStampThumbnailTexture (ulong chatStampCategoryId, Action<ulong, Texture2D> onLoad)
	{
		ChatStampThumbnailTextureLoader (chatStampCategoryId, onLoad);
	}
}
