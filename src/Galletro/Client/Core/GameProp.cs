/*
 * Wraps one VarData as a value-type property and forwards each typed getter and setter to it. The
 * constructor stores prop.Clone() rather than prop itself, and a new VarData when prop is null.
 */
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
	/// <summary>
	/// Copying the struct copies only the VarData reference, so a setter called through any copy
	/// changes the value seen by every copy, copies of Empty included. A default(GameProp) leaves
	/// that reference null.
	/// </summary>
	public struct GameProp
	{
		/// <summary>
		/// 属性
		/// </summary>		
		private VarData m_propValue;

		public GameProp(VarData prop)
		{
			if (prop != null)
			{
				m_propValue = prop.Clone();
			}
			else
			{
				m_propValue = new VarData();
			}
		}

		public static GameProp Empty = new GameProp(null);

		public VarType ValueType
		{
			get
			{
				return m_propValue.Type;
			}
		}

		public VarData PropValue
		{
			get { return m_propValue; }
		}

		public bool IsNull()
		{
			return m_propValue.IsNull();
		}

		public bool GetBool()
		{
			return m_propValue.GetBool();
		}

		public void SetBool(bool value)
		{
			m_propValue.SetBool(value);
		}

		public int GetInt32()
		{
			return m_propValue.GetInt32();
		}

		public void SetInt32(int value)
		{
			m_propValue.SetInt32(value);
		}

		public long GetInt64()
		{
			return m_propValue.GetInt64();
		}

		public void SetInt64(long value)
		{
			m_propValue.SetInt64(value);
		}

		public float GetFloat()
		{
			return m_propValue.GetFloat();
		}

		public void SetFloat(float value)
		{
			m_propValue.SetFloat(value);
		}

		public double GetDouble()
		{
			return m_propValue.GetDouble();
		}

		public void SetDouble(double value)
		{
			m_propValue.SetDouble(value);
		}

		public string GetString()
		{
			return m_propValue.GetString();
		}

		public void SetString(string value)
		{
			m_propValue.SetString(value);
		}

		public string GetWideStr()
		{
			return m_propValue.GetWideStr();
		}

		public void SetWideStr(string value)
		{
			m_propValue.SetWideStr(value);
		}

		public ObjectID GetObject()
		{
			return m_propValue.GetObject();
		}

		public void SetObject(ObjectID value)
		{
			m_propValue.SetObject(value);
		}
	}
}
