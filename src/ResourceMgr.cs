/*
 * Reads tab-separated tables from Resources/Table into rows looked up by id. ResourceMgr builds
 * the caption, costume and dungeon loaders in its Awake. The static GetCapt reaches the caption
 * loader through the ResourceMgr singleton, so captions can be read only after that Awake has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CaptionData
{
	public string _id;
	public string _text;
}

public class CostumeData
{
	public int _id;
	public bool _active;
	public int _resIdx;
}

public class DungeonData
{
	public int _id;
	public string _nameCaptId;
}

/// <summary>
/// One tab-separated table under Resources/Table: the first line names the row class's fields,
/// the first column is the id.
/// </summary>
public class TableLoader<TKey, TData> where TData : new()
{
	public List<TKey> _ids = new List<TKey>();
	private Dictionary<TKey, TData> _datas = new Dictionary<TKey, TData>();

	public TableLoader(string tableName)
	{
		// Empty lines are dropped and each line is trimmed, which also strips a trailing carriage
		// return. A missing table makes Load return null, and reading its text then throws.
		var lines = Resources.Load<TextAsset>("Table/" + tableName).text.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		// Each header cell is matched to a public field by name. A name with no matching field
		// gives null here and makes the first SetValue throw.
		var fields = Array.ConvertAll(lines[0].Split('\t'), typeof(TData).GetField);
		for (int i = 1; i < lines.Length; ++i)
		{
			var cols = lines[i].Split('\t');
			var data = new TData();
			for (int c = 0; c < fields.Length; ++c)
				fields[c].SetValue(data, Convert.ChangeType(cols[c], fields[c].FieldType, CultureInfo.InvariantCulture));

			// The first header cell must name the id field. A repeated id is listed twice in _ids,
			// while GetData returns the later row.
			var id = (TKey)fields[0].GetValue(data);
			_ids.Add(id);
			_datas[id] = data;
		}
	}

	/// <summary>
	/// An unknown id gives null for these row classes.
	/// </summary>
	public TData GetData(TKey id) => _datas.GetValueOrDefault(id);
}

public class ResourceMgr : MonoBehaviour
{
	public TableLoader<string, CaptionData> captionLoader;
	public TableLoader<int, CostumeData> costumeLoader;
	public TableLoader<int, DungeonData> dungeonLoader;

	void Awake()
	{
		captionLoader = new TableLoader<string, CaptionData>("Caption");
		costumeLoader = new TableLoader<int, CostumeData>("Costume");
		dungeonLoader = new TableLoader<int, DungeonData>("Dungeon");
	}

	/// <summary>The caption's text, with \n as a line break; an unknown id gives the id.</summary>
	public static string GetCapt(string id)
	{
		var data = DontDestroySingleton<ResourceMgr>.Instance.captionLoader.GetData(id);
		return data == null ? id : data._text.Replace("\\n", "\n");
	}
}
