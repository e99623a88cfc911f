/*
 * Holds a static table of per-category volume multipliers next to each audio category's starting
 * Volume, both read lazily from AudioController.Instance.AudioCategories. UI handlers set one
 * level for the two music categories or for all the others; each stores the level as the
 * multiplier and re-applies the category's starting volume through
 * AudioController.SetCategoryVolume.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class VolumeControl : MonoBehaviour
{
	private static Dictionary<string, float> defaultValues;
	
	private static Dictionary<string, float> VolumeMods = null;
	public static Dictionary<string, float> VolumeModifiers
	{
		get
		{
			if ( VolumeMods == null )
			{
				SetDefaults();
			}
			return VolumeMods;
		}
	}
	
	/// <summary>
	/// Fills each table only if it is still null, and every multiplier starts at 1. A repeated
	/// category name would make Dictionary.Add throw.
	/// </summary>
	private static void SetDefaults()
	{
		if ( defaultValues == null )
		{
			defaultValues = new Dictionary<string, float>();
			for ( int i = 0; i < AudioController.Instance.AudioCategories.Length; ++i )
			{
				defaultValues.Add( AudioController.Instance.AudioCategories[i].Name, AudioController.Instance.AudioCategories[i].Volume );
			}
		}
		
		if ( VolumeMods == null )
		{
			VolumeMods = new Dictionary<string, float>();
			for ( int i = 0; i < AudioController.Instance.AudioCategories.Length; ++i )
			{
				VolumeMods.Add( AudioController.Instance.AudioCategories[i].Name, 1f );
			}
		}
	}
	
	public void SetMusicLevel( float level )
	{
		// Reading VolumeModifiers first runs SetDefaults when needed, so VolumeMods and
		// defaultValues are non-null for the lines after it.
		VolumeModifiers[ "MusicMenu" ] = level;
		AudioController.SetCategoryVolume( "MusicMenu", defaultValues[ "MusicMenu" ] );
		VolumeMods[ "MUSIC" ] = level;
		AudioController.SetCategoryVolume( "MUSIC", defaultValues[ "MUSIC" ] );
	}
	
	public void SetSFXLevel( float level )
	{
		for ( int i = 0; i < AudioController.Instance.AudioCategories.Length; ++i )
		{
			if ( !AudioController.Instance.AudioCategories[i].Name.Equals( "MUSIC" ) && !AudioController.Instance.AudioCategories[i].Name.Equals( "MusicMenu") )
			{
				VolumeModifiers[ AudioController.Instance.AudioCategories[i].Name ] = level;
				AudioController.SetCategoryVolume( AudioController.Instance.AudioCategories[i].Name, defaultValues[ AudioController.Instance.AudioCategories[i].Name ] );
			}
		}
	}
}
