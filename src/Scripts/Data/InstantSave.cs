/*
 * Stores and restores the game state in PlayerPrefs as Base64 text of the bytes that
 * Data.InstantSave writes through a BinaryWriter. A history save also rotates earlier saves
 * through three numbered slots, and DeserializePreviousMove reads any of them back by slot index.
 */
using System;
using System.IO;
using UnityEngine;

public class SaveInstantData
{
	public static void SerializeGame(Data.InstantSave data)
	{
		using( var stream = new MemoryStream() )
		{
			using( var writer = new BinaryWriter( stream ) )
			{
				// The writer is disposed before ToArray so all its bytes reach the stream;
				// MemoryStream.ToArray still works after the stream is closed.
				data.SaveTo( writer );
			}

			stream.Flush();
			PlayerPrefs.SetString( "BlockJam_Save", Convert.ToBase64String( stream.ToArray() ) );
		}
	}
	
	public static void SerializeGameForHistory( Data.InstantSave data )
	{
		using( var stream = new MemoryStream() )
		{
			using( var writer = new BinaryWriter( stream ) )
			{
				data.SaveTo( writer );
			}
			
			stream.Flush();
			
			// Shifts the oldest slot first (1 into 2, 0 into 1, current into 0) and only then
			// writes the new state. Each value is copied before it is overwritten, and the old
			// slot 2 is dropped.
			PlayerPrefs.SetString( "BlockJam_Save_Previous_2" , PlayerPrefs.GetString( "BlockJam_Save_Previous_1" ) );
			PlayerPrefs.SetString( "BlockJam_Save_Previous_1" , PlayerPrefs.GetString( "BlockJam_Save_Previous_0" ) );
			PlayerPrefs.SetString( "BlockJam_Save_Previous_0" , PlayerPrefs.GetString( "BlockJam_Save" ) );
			PlayerPrefs.SetString( "BlockJam_Save", Convert.ToBase64String( stream.ToArray() ) );
		}
	}
	
	public static Data.InstantSave DeserializeGame()
	{
		// When nothing has been saved yet, a fresh default InstantSave is returned instead of
		// reading.
		if( !PlayerPrefs.HasKey( "BlockJam_Save" ) )
			return new Data.InstantSave();
		
		string saveData = PlayerPrefs.GetString( "BlockJam_Save" );

		using( var stream = new MemoryStream( Convert.FromBase64String( saveData ) ) )
		{
			using( var reader = new BinaryReader( stream ) )
			{			
				Data.InstantSave temp = new Data.InstantSave();
				temp.LoadFrom( reader );
				return temp;
			}
		}
	}

	public static Data.InstantSave DeserializePreviousMove( int index )
	{
		var saveKey = string.Format( "BlockJam_Save_Previous_{0}" , index.ToString() );
		if( !PlayerPrefs.HasKey( saveKey) )
			return new Data.InstantSave();
		
		string saveData = PlayerPrefs.GetString( saveKey );
		
		using( var stream = new MemoryStream( Convert.FromBase64String( saveData ) ) )
		{
			using( var reader = new BinaryReader( stream ) )
			{			
				Data.InstantSave temp = new Data.InstantSave();
				temp.LoadFrom( reader );
				return temp;
			}
		}
	}
}
