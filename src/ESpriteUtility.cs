/*
 * Turns an atlas exporter's JSON text asset into frame records plus the atlas size.
 * analysisTexturePacker decodes the text with MiniJsonExtensions.hashtableFromJson and walks the
 * "frames" table in sorted key order, building one ESpriteFrameInfo per entry. It then reads
 * "meta" → "size" and packs the list, the size, the asset and its name into a structTexturePacker.
 * GetTextureSize decodes the same text again but returns only the atlas width and height.
 */
using UnityEngine;  
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One frame entry: mFrame comes from the entry's "frame" x/y/w/h, mSpriteSourceSize from
/// "spriteSourceSize" x/y/w/h, and mSourceSize from "sourceSize" w/h.
/// </summary>
public class ESpriteFrameInfo
{
	public string filename;
	public Rect mFrame;
	public bool isRotated;
	public bool isTrimmed;
	public Rect  mSpriteSourceSize;
	public Vector2 mSourceSize;
};

public class ESpriteUtility 
{
	//第一步分析Texture PAcker Exproter json 文本文件
	public static structTexturePacker analysisTexturePacker (TextAsset txtAsset)
	{
		List<ESpriteFrameInfo> frameInfo = new List<ESpriteFrameInfo> ();
		structTexturePacker structTP = new structTexturePacker ();

		//获得 工具生成的 txt 信息  
		string json_string = txtAsset.text;
		//json convert to C# data
		Hashtable htFromJson = MiniJsonExtensions.hashtableFromJson (json_string);
		
		//get each frame Info from C# data
		IDictionary frameHashTable = (IDictionary)htFromJson ["frames"];  //所有文件的 frame
		
		// Keys are copied out and sorted because enumerating the decoded table gives no fixed
		// order; the default string comparer sorts "a10" before "a2", since '1' sorts before '2'.
		ArrayList sortedKeyInfo = new ArrayList ();
		foreach (DictionaryEntry keyAndFrame in frameHashTable) {  //遍历所有的 Frame
			sortedKeyInfo.Add(keyAndFrame.Key);
		}
		//sort the key string as defined in json
		sortedKeyInfo.Sort ();
		for(int i=0; i<sortedKeyInfo.Count; ++i)//json文件总的记录数
		{
			// Rescans the whole table for each sorted key, so the work grows with the square of
			// the frame count; keys are unique, so each key yields exactly one record.
			foreach (DictionaryEntry keyAndFrame in frameHashTable) {//遍历所有的 Frame
				if(sortedKeyInfo[i].Equals(keyAndFrame.Key))
				{
					ESpriteFrameInfo _frameInfo = new ESpriteFrameInfo();
					_frameInfo.filename =  (string)keyAndFrame.Key;


					//计算 Rect
					IDictionary frame = (IDictionary)( (IDictionary)keyAndFrame.Value )["frame"];  //得到 Frame 的数据
					// Each value goes through ToString and int.Parse, so a missing key or text
					// that is not a plain integer throws rather than being skipped.
					int x = int.Parse( frame["x"].ToString() );
					int y = int.Parse( frame["y"].ToString() );
					int w = int.Parse( frame["w"].ToString() );
					int h = int.Parse( frame["h"].ToString() );
					_frameInfo.mFrame = new Rect(x, y, w, h);

					//计算 bool 
					bool isTrimmed = (bool)( (IDictionary)keyAndFrame.Value )["trimmed"];
					// Like the trimmed flag above, this direct cast throws if the key is absent or
					// the value is not a boolean.
					bool isRotated = (bool)( (IDictionary)keyAndFrame.Value )["rotated"];
					_frameInfo.isRotated = isRotated;
					_frameInfo.isTrimmed = isTrimmed;

					//计算 SpriteSourceSize rect
					IDictionary spriteSourceSize = (IDictionary)( (IDictionary)keyAndFrame.Value )["spriteSourceSize"];
					x = int.Parse( spriteSourceSize["x"].ToString() );
					y = int.Parse( spriteSourceSize["y"].ToString() );
					w = int.Parse( spriteSourceSize["w"].ToString() );
					h = int.Parse( spriteSourceSize["h"].ToString() );
					_frameInfo.mSpriteSourceSize = new Rect(x, y, w, h);

					//计算 sourceSize vector2
					IDictionary sourceSize = (IDictionary)( (IDictionary)keyAndFrame.Value )["sourceSize"];
					// Only w and h are read here; the x and y variables are reused to hold width
					// and height.
					x = int.Parse( sourceSize["w"].ToString() );
					y = int.Parse( sourceSize["h"].ToString() );
					_frameInfo.mSourceSize = new Vector2(x, y);

					frameInfo.Add(_frameInfo);
				}
			}
		}
		//计算 meta
		IDictionary metaHashTable = (IDictionary)htFromJson["meta"];  //大贴图的信息
		// The atlas size lives under meta, separate from the per-frame data.
		IDictionary texsize = (IDictionary)(metaHashTable["size"]);
		
		int fWidth = int.Parse( texsize["w"].ToString() );
		int fHeight = int.Parse( texsize["h"].ToString() );
		
		// The asset's name is stored as the file name, not any name inside the JSON.
		structTP.mFileName = txtAsset.name;
		structTP.mFrameInfo = frameInfo;
		structTP.fWidth = fWidth;
		structTP.fHeight = fHeight;
		structTP.mTxtAsset = txtAsset;
		Debug.Log("analysis Done!");
		
		return structTP;
	}

	public static Vector2 GetTextureSize(TextAsset txtAsset)
	{
		string json_string = txtAsset.text;
		//json convert to C# data
		Hashtable htFromJson = MiniJsonExtensions.hashtableFromJson (json_string);

		IDictionary metaHashTable = (IDictionary)htFromJson["meta"];  //大贴图的信息
		IDictionary texsize = (IDictionary)(metaHashTable["size"]);
		
		int fWidth = int.Parse( texsize["w"].ToString() );
		int fHeight = int.Parse( texsize["h"].ToString() );


		return new Vector2(fWidth, fHeight);
	}

}
