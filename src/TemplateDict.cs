/*
 * Holds one table of rows of type T, keyed by K. Build and BuildString fill the data array from
 * XML text, and BuildIni fills it from line-based text. Init then indexes that array into dataMap
 * through InitInternal, and InitTemplates runs each row's own Init. Key lookups and the Visit and
 * Query helpers read dataMap, so they find nothing until Init has run. GetAll and GetData hand
 * back the raw array, including rows that indexing left out. Subclasses can override OnRowFinished
 * and OnFinished to act on each indexed row and on the end of indexing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class TemplateDict<K, T> : TemplateData
{
	public T[] data;
	protected TemplateDict<K, T> InstanceDic;
	private Dictionary<K, T> dataMap = new Dictionary<K, T>();

	/// <summary>
	/// The map is built only when data is non-null, so Init before any Build leaves dataMap empty
	/// without error.
	/// </summary>
	public override void Init()
	{
		InstanceDic = this;
		if (InstanceDic.data != null)
		{
			InitInternal();
		}
	}

	public override void Build(TextAsset text)
	{
		InstanceDic = this;
		MyList<T> list = PluginXmlUtil.Deserialize(typeof(MyList<T>), text.text) as MyList<T>;
		data = list.ToArray();
	}

	public override void BuildString(string text)
	{
		InstanceDic = this;
		MyList<T> list = PluginXmlUtil.Deserialize(typeof(MyList<T>), text) as MyList<T>;
		data = list.ToArray();
	}

	public override void BuildIni(string text)
	{
		List<T> list = new List<T>();
		if (text.Contains("="))
		{
			// Lines are split on CRLF or bare LF line endings.
			string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < lines.Length; i++)
			{
				T item = Activator.CreateInstance<T>();
				Type type = item.GetType();
				// Splits at the first "=" only, so "Title=A=B" gives key "Title" and value "A=B".
				// Empty entries are dropped, so "=B" or "Title=" yields one part and the line is
				// skipped.
				string[] pair = lines[i].Split(new string[] { "=" }, 2, StringSplitOptions.RemoveEmptyEntries);
				if (pair.Length == 2)
				{
					// T needs public Key and Value properties that accept a string; reflection
					// finds them by name.
					PropertyInfo keyProperty = type.GetProperty("Key");
					keyProperty.SetValue(item, pair[0], null);
					PropertyInfo valueProperty = type.GetProperty("Value");
					// The literal "[n]" becomes a real newline, so "Line1[n]Line2" is stored as
					// two lines.
					valueProperty.SetValue(item, pair[1].Replace("[n]", "\n"), null);
					list.Add(item);
				}
			}
		}
		else
		{
			string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < lines.Length; i++)
			{
				T item = Activator.CreateInstance<T>();
				Type type = item.GetType();
				PropertyInfo keyProperty = type.GetProperty("Key");
				// With no "=" anywhere in the text, each line is both key and value.
				keyProperty.SetValue(item, lines[i], null);
				PropertyInfo valueProperty = type.GetProperty("Value");
				valueProperty.SetValue(item, lines[i], null);
				list.Add(item);
			}
		}
		data = list.ToArray();
	}

	public override IEnumerable<object> GetData()
	{
		if (InstanceDic.data == null)
		{
			yield break;
		}
		foreach (T item in InstanceDic.data)
		{
			yield return item;
		}
	}

	public override bool isEmpty()
	{
		return data == null || data.Length == 0;
	}

	protected bool InitInternal()
	{
		InstanceDic.dataMap.Clear();
		int row = 0;
		foreach (T item in InstanceDic.data)
		{
			row++;
			K key = ((ITemplate<K>)item).GetKey();
			// On a duplicate key the first row wins. Later rows are logged and kept out of the
			// map, and they get no OnRowFinished call, though they stay in data.
			if (InstanceDic.dataMap.ContainsKey(key))
			{
				LogSystem.LogWarning(new object[] { string.Format("Dumplicated key {0} at {1} template, row {2}", key, typeof(T).Name, row) });
			}
			else
			{
				InstanceDic.dataMap.Add(key, item);
				OnRowFinished(item);
			}
		}
		OnFinished();
		return true;
	}

	public override void InitTemplates()
	{
		// Walks data, not dataMap, so rows dropped as duplicates are still initialised.
		foreach (T item in data)
		{
			((ITemplate<K>)item).Init();
		}
	}

	protected virtual void OnRowFinished(T template)
	{
	}

	protected virtual void OnFinished()
	{
	}

	public T GetTemplate(K entry)
	{
		T template = default(T);
		// A missing key returns default(T). The warning is skipped when the key prints as an empty
		// string, so a missing "" fails quietly while a missing int key 0 still warns.
		if (!InstanceDic.dataMap.TryGetValue(entry, out template) && !string.IsNullOrEmpty(entry.ToString()))
		{
			LogSystem.LogWarning(new object[] { string.Format("Can't find data with {0} at {1} template", entry, typeof(T)) });
		}
		return template;
	}

	public T[] GetAll()
	{
		// Returns the data array field itself.
		return data;
	}

	public bool HasTemplate(K entry)
	{
		return dataMap.ContainsKey(entry);
	}

	public void Visit(Action<T> func)
	{
		if (dataMap != null && func != null)
		{
			foreach (T item in dataMap.Values)
			{
				func(item);
			}
		}
	}

	public T[] QueryAll(Func<T, bool> func)
	{
		List<T> list = new List<T>();
		if (dataMap != null && func != null)
		{
			foreach (T item in dataMap.Values)
			{
				if (func(item))
				{
					list.Add(item);
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Returns the first match in the map's enumeration order, or default(T) when nothing matches
	/// or func is null.
	/// </summary>
	public T Query(Func<T, bool> func)
	{
		if (dataMap != null && func != null)
		{
			foreach (T item in InstanceDic.dataMap.Values)
			{
				if (func(item))
				{
					return item;
				}
			}
		}
		return default(T);
	}
}
