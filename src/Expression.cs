/*
 * Evaluates an arithmetic formula string to a float, where operands are numeric literals or
 * property references prefixed '@', '#' or '$' and read from the role, the current scene or the
 * custom-selected object. Express resets the static token list, ParseExpress splits the text into
 * Operate tokens in mOpList, and CalcExpress collapses bracket groups innermost first into
 * constants before CalcSubExpress reduces the flat list by repeatedly applying the
 * highest-priority operator to its neighbours. Property values are read once when their token is
 * built, so they reflect state at parse time.
 */
using System.Linq;
using System.Collections.Generic;
using Galletro.Client.Core.Util;

/// <summary>
/// 算数表达式用类
/// 原则：①符号定义 从属性中获取 加减乘除 (+ - * /)
///      ②其他定义 后期有需求在追加 暂时不需要 
/// </summary>
public class Expression
{
	//算术符号定义
	public enum OpType
	{
		OT_NumC,	//常数
		OT_NumD,	//获取属性值
		OT_SUM,		//加
		OT_SUB,		//减
		OT_Mul,		//乘
		OT_DIV,		//除
		OT_EXP,		//乘方
		OT_BRACEL,	//左括号 (
		OT_BRACER,	//右括号 )

		OT_MAX
	}
	
	//运算符基类
	public class Operate
	{
		public	Operate()	{}
	    
		public OpType	op;
	        
		/// <summary>
		/// Operator and bracket tokens use this base GetValue, so one that ends up as an operand
		/// reads 0: "2+*3" reduces '*' with '+' as its left side to 0, then 2+0 gives 2.
		/// </summary>
		public virtual	float	GetValue(){return 0;}

	}
	
	/// 数值
	public class OperateValueC : Operate
	{
		public OperateValueC()
		{
			op = OpType.OT_NumC;
		}
		
		/// <summary>
		/// An empty string keeps the value 0; otherwise the text must parse as a float, including a
		/// leading '-' carried over from a sign.
		/// </summary>
		public OperateValueC(string strValue)
		{
			op = OpType.OT_NumC;
			
			if(!string.IsNullOrEmpty(strValue))
			{
				mfValue = System.Convert.ToSingle(strValue);
			}
		}

		private float mfValue;
	
		public void SetValue(float fValue)
		{
			mfValue = fValue;
		}
	
		public override float GetValue () 
		{	
			return mfValue;
		}
	}
	
	///角色属性
	public class OperateValueD : Operate
	{
		public OperateValueD(string strProp)
		{
			op = OpType.OT_NumD;

			// The first character picks the source, '@' the role, '#' the current scene, '$' the
			// custom-selected object, and the rest is the property name; the value is read here
			// once, and any other prefix or a missing source leaves 0.
			if(!string.IsNullOrEmpty(strProp))
			{
				mch = strProp[0];
				mstrProp = strProp.Remove(0,1);
				
				if(mch == '@')//角色属性值
				{
					if(ObjectManager.mRole != null)
					{
						mfValue = GetPropValue(ObjectManager.mRole.mDataObject, mstrProp);	
					}
				}
				else if(mch == '#') //当前场景属性值
				{
					if(GameSceneManager.mScene != null)
					{
						mfValue = GetPropValue(GameSceneManager.mScene, mstrProp);						
					}
				}
				else if(mch == '$') //自定义属性
				{
					if(CustomSelection.mSelectObj != null)
					{
						mfValue = GetPropValue(CustomSelection.mSelectObj.mDataObject, mstrProp);	
					}
				}
			}
		}
		
		public override float GetValue () 
		{	
			return mfValue;
		}
		
		private float	GetPropValue( Galletro.Client.Core.IGameObject gameObj, string strName )
		{	
			if(gameObj == null)
			{
				return 0;
			}
			
			VarData varData = gameObj.QueryProp(strName);
			
			if(varData == null || varData.IsNull())
			{
				return 0;
			}

			// Maps the variant's type code to a float: code 1 reads a bool as 1 or 0, codes 2 to 5
			// use the matching numeric getter and cast, and any other type, like a missing or null
			// property, yields 0.
			int iType = (int)varData.Type;
			
			switch(iType)
			{
			case 1:	
				if(varData.GetBool())
				{
					return 1;
				}
				else
				{
					return 0;
				}
			case 2:  return (float)varData.GetInt32();
			case 3:	 return (float)varData.GetInt64();
			case 4:  return varData.GetFloat();
			case 5:	 return (float)varData.GetDouble();
			}
			

			return 0;
		}
		
		private	float	mfValue = 0;
		private char	mch = ' ';
		private string	mstrProp = string.Empty;
	}
	
	//默认无小数点的是整数
	static bool IsDigital(char ch)
    {
        if (ch > '0' && ch < '9')
            return true;
        return false;
    }
	
	/// <summary>
	/// Accepts digits plus '.' and '-' anywhere, deciding whether a token is a numeric literal; an
	/// empty string passes.
	/// </summary>
	static bool IsAllDigitals(string strLine)
	{
		for (int i = 0; i < strLine.Length; ++i)
		{
			char ch = strLine[i];
			if(ch == '.' || ch == '-')
			{
				continue;
			}
			
			if (ch < '0' || ch > '9')
            {
                return false;
            }
		}
		
		return true;
	}
	
	//运算入口
	public static float	Express( string strFormula )
	{
		// Each call rebuilds the static list, discarding the previous formula's tokens.
		mOpList.Clear();
		
		// Only a plain number (digits, '.', no operator or property) is parsed as one number,
		// falling back to 0. So "2^3", "5-1" and "@hp" alone are evaluated as formulas too.
		if(strFormula.Contains('+') || strFormula.Contains('-') || strFormula.Contains('*') || strFormula.Contains('/') || !IsAllDigitals(strFormula))
		{	
			//先将字符串解析为运算符
	        ParseExpress(strFormula);
			
			Expression.OperateValueC ret = CalcExpress(mOpList);

			if (ret != null)
			{
				return ret.GetValue();
			}
		}
		else
		{
			return UtilTools.FloatParse(strFormula, 0);
		}

		return 0;
	}
	
	/// <summary>
	/// Shared by all calls: ParseExpress fills it and CalcExpress consumes it in place.
	/// </summary>
	static List<Operate> mOpList = new List<Operate>();
	
	/// <summary>
	/// 添加运算操作
	/// </summary>
	/// <param name='strOp'>
	/// String op.
	/// </param>
	static void AddOperate( string strOp)
	{
		if(string.IsNullOrEmpty(strOp))
		{
			return;
		}
		
		// Numeric text becomes a constant and everything else a property reference, so an
		// unprefixed token like "abc" evaluates to 0.
		if(IsAllDigitals(strOp))
		{
			Expression.OperateValueC pValue = new Expression.OperateValueC(strOp);
			mOpList.Add(pValue);
		}
		else
		{
			Expression.OperateValueD pValue = new Expression.OperateValueD(strOp);
			mOpList.Add(pValue);
		}
	}
	
	/// <summary>
	/// A '-' is a sign, not subtraction, when it starts the formula or follows an operator or
	/// '('. For "3*-2" the '-' joins the literal "-2".
	/// </summary>
	static bool IsMinus()
	{
		if(mOpList != null && mOpList.Count > 0)
		{
			Operate pOp = mOpList[mOpList.Count - 1];
			
			if(pOp.op == OpType.OT_NumC || pOp.op == OpType.OT_NumD || pOp.op == OpType.OT_BRACER)
			{
				return false;
			}
		}
		
		return true;
	}
	
	

    /// <summary>
    /// 解析所有运算符
    /// </summary>
    /// <param name="strFormula"></param>
	static void ParseExpress( string strFormula )
	{	
		//去除空格
		strFormula = strFormula.Replace(" ", string.Empty);
		
		// Each operator or bracket flushes the pending operand text first, keeping tokens in
		// source order; every other character, such as letters, '.', '@', '#' and '$', is appended
		// to that text.
		string strLine = string.Empty;
		
		char ch;
		
		bool bDigital = false;
		
		for (int i = 0; i < strFormula.Length; ++i)
        {
            ch = strFormula[i];
            
            if(ch == '(')
            {
            	if(bDigital)//若不是运算符 而是已经添加的串结束
                {
                    AddOperate(strLine);
					strLine = string.Empty;
					bDigital = false;
                }
            	
            	Expression.Operate pOp = new Expression.Operate();
            	pOp.op = Expression.OpType.OT_BRACEL;
			    mOpList.Add(pOp);
            }
            else  if(ch == ')')
            {
            	if(bDigital)//若不是运算符 而是已经添加的串结束
                {
                    AddOperate(strLine);
					strLine = string.Empty;
					bDigital = false;
                }
            	
            	Expression.Operate pOp = new Expression.Operate();
            	pOp.op = Expression.OpType.OT_BRACER;
			    mOpList.Add(pOp);
            }
			else  if(ch == '+')
            {
            	if(bDigital)//若不是运算符 而是已经添加的串结束
                {
                    AddOperate(strLine);
					strLine = string.Empty;
					bDigital = false;
                }
            	
            	Expression.Operate pOp = new Expression.Operate();
            	pOp.op = Expression.OpType.OT_SUM;
			    mOpList.Add(pOp);
            }
            else  if(ch == '-')
            {
            	if(bDigital)//若不是运算符 而是已经添加的串结束
                {
                    AddOperate(strLine);
					strLine = string.Empty;
					bDigital = false;
                }
				
				// After the flush above, a sign starts new operand text with '-', while a binary
				// minus becomes an OT_SUB token; e.g. "-5+2" yields [-5, +, 2].
				if(IsMinus())
				{
					if(!bDigital)
					{
						strLine = string.Empty;
						bDigital = true;
					}

					strLine += ch;
				}
				else
				{
					Operate op = new Expression.Operate();
					op.op = Expression.OpType.OT_SUB;
					mOpList.Add(op);
				}						
            }
			else if (ch == '*')
            {
                // 增加操作符
                //增加当前串
                if(bDigital)//若不是运算符 而是已经添加的串结束
                {
                    AddOperate(strLine);
					strLine = string.Empty;
					bDigital = false;
                }
                //增加算符
                Operate op = new Expression.Operate();
                op.op = Expression.OpType.OT_Mul;

                mOpList.Add(op);
            }
            else if (ch == '/')
            {
                if(bDigital)//若不是运算符 而是已经添加的串结束
                {
                    AddOperate(strLine);
					strLine = string.Empty;
					bDigital = false;
                }
                //增加算符
                Operate op = new Expression.Operate();
                op.op = Expression.OpType.OT_DIV;

                mOpList.Add(op);
            }
			else if (ch == '^')//乘方运算
            {
                if(bDigital)//若不是运算符 而是已经添加的串结束
                {
                    AddOperate(strLine);
					strLine = string.Empty;
					bDigital = false;
                }
                //增加算符
                Operate op = new Expression.Operate();
                op.op = Expression.OpType.OT_EXP;

                mOpList.Add(op);
            }	
            else//因为取得属性时float类型会产生小数点 点里会有.字符
            {
            	if(!bDigital)
				{
					strLine = string.Empty;
					bDigital = true;
				}
			
	            strLine += ch;
            }		
		}
		
		//最后一个运算
		if(!string.IsNullOrEmpty(strLine))
		{
			// The trailing operand has no operator after it to flush it.
			AddOperate(strLine);
		}
	}
	
	static int GetBraceR(List<Operate> opList)
	{
		// Takes the first ')' from the left; paired with the nearest '(' before it in GetBraceL,
		// this always selects an innermost group.
		for (int i = 0; i < opList.Count; ++i)
		{
			Operate pOp = opList[i];
			
			if(pOp.op == Expression.OpType.OT_BRACER)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	static int GetBraceL(List<Operate> opList, int iRight)
	{
		// Searches backward from the given ')' and returns -1 when no '(' precedes it.
		for (int i = iRight - 1; i >= 0; --i)
		{
			Operate pOp = opList[i];
			
			if(pOp.op == Expression.OpType.OT_BRACEL)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	//最终运算结果
	static Expression.OperateValueC	CalcExpress(List<Operate> opList)
	{
		// Each pass replaces one bracket group, brackets included, by its value: "(1+2)*3" gives
		// [(,1,+,2,),*,3], the group at 0..4 becomes 3, leaving [3,*,3], which CalcSubExpress
		// reduces to 9.
		int iRight = GetBraceR(opList);
		int iLeft = -1;
		
		while(iRight > 0)
		{
			iLeft = GetBraceL(opList, iRight);
			
			Expression.OperateValueC value = CalcBraceExpress(opList, iLeft, iRight);
			
			if(value != null)
			{
				opList.RemoveRange(iLeft, iRight - iLeft+1);

				opList.Insert(iLeft, value);
			}
			else
			{
				// An empty group "()" is dropped without a result.
				opList.RemoveRange(iLeft, iRight - iLeft+1);
			}

			iRight = GetBraceR(opList);
		}

		return CalcSubExpress(opList, 0, opList.Count);
	}
	
	//计算括号里的值
	static Expression.OperateValueC CalcBraceExpress(List<Operate> opList, int iLeft, int iRight)
	{
		// Needs at least one token between the brackets; an empty group yields null.
		if(iLeft >= 0 && iRight > 0 && iRight - iLeft > 1)
		{
			return CalcSubExpress(opList, iLeft+1, iRight);
		}

		return null;
	}
	
	//获取当前最高优先级的运算符下标
	static int GetPriority(List<Operate> oplist)
	{
		int nPriority = -1;
		
		// Any '^' wins and the first one is chosen; otherwise the first '*' or '/'; otherwise the
		// first '+' or '-'; -1 when none. So equal levels apply left to right: "8/2*4" is 4*4 = 16
		// and "2^3^2" is 8^2 = 64.
		bool bExp = oplist.Exists(o => o.op == Expression.OpType.OT_EXP);
		
		for (int i = 0; i < oplist.Count; ++i)
		{
			Operate pOp = oplist[i];
			
			if(pOp.op == Expression.OpType.OT_EXP)
			{
				nPriority = i;
				bExp = true;
				return nPriority;
			}
			
			if(!bExp)
			{
				if(pOp.op == Expression.OpType.OT_DIV || pOp.op == Expression.OpType.OT_Mul)
				{
					nPriority = i;
					return nPriority;
				}
			}
			
			if(nPriority < 0)
			{
				if(pOp.op == Expression.OpType.OT_SUM || pOp.op == Expression.OpType.OT_SUB)
				{
					nPriority = i;
				}
			}
		}
		
		return nPriority;	
	}
	
	//计算子运算
	static Expression.OperateValueC CalcSubExpress(List<Operate> opList, int iLeft, int iRight)
	{
		// Works on a copy of the range, so only CalcExpress's own RemoveRange and Insert change
		// the caller's list.
		List<Operate>	oplistSub = new List<Operate>();
		
		for (int k = iLeft; k < iRight; k++)
		{
			oplistSub.Add(opList[k]);
		}
		
		//计算最后结果
		int iPriority = 0;
		
		Expression.OperateValueC pValue = new Expression.OperateValueC();
		// Each step replaces a value-operator-value triple with one constant until one token
		// remains; "2+3*4" goes [2,+,3,*,4] to [2,+,12] to [14].
		while (oplistSub.Count > 0)
		{
			if(oplistSub.Count <= 1)
			{
				//记录当前结果存
				pValue.SetValue(oplistSub[0].GetValue());
				break;
			}
			
			iPriority = GetPriority(oplistSub);
			
			// An operator lacking a left or right operand, or several tokens with no operator as
			// in "2(3)", ends evaluation with 0.
			if(iPriority < 1 || iPriority + 1 >= oplistSub.Count)
			{
				pValue.SetValue(0);
				break;
			}
			
			Operate op = oplistSub[iPriority];
			if (op.op == Expression.OpType.OT_EXP)//乘方
			{
				Expression.OperateValueC result = new Expression.OperateValueC();

				if(iPriority -1 >=0 && iPriority + 1 < oplistSub.Count)
				{
					//取得前后的值
					Operate opleft = oplistSub[iPriority - 1];
					Operate opRight = oplistSub[iPriority + 1];

					//结果存到临时结构里
					result.SetValue((float)System.Math.Pow(opleft.GetValue(), opRight.GetValue()));
				}
				else
				{
					result.SetValue(0);
				}

				//左右数据已经被计算 回收内存
				oplistSub.RemoveRange(iPriority - 1, 3);

				//将结果 放到对应pos
				oplistSub.Insert(iPriority -1, result);
			}
			else if (op.op == Expression.OpType.OT_Mul)//乘法
			{
				Expression.OperateValueC result = new Expression.OperateValueC();

				if(iPriority -1 >=0 && iPriority + 1 < oplistSub.Count)
				{
					//取得前后的值
					Operate opleft = oplistSub[iPriority - 1];
					Operate opRight = oplistSub[iPriority + 1];

					//结果存到临时结构里
					result.SetValue(opleft.GetValue() * opRight.GetValue());
				}
				else
				{
					result.SetValue(0);
				}

				//左右数据已经被计算 回收内存
				oplistSub.RemoveRange(iPriority - 1, 3);

				//将结果 放到对应pos
				oplistSub.Insert(iPriority -1, result);
			}
			else if (op.op == Expression.OpType.OT_DIV)//除法
			{
				Expression.OperateValueC result = new Expression.OperateValueC();
				
				if(iPriority -1 >=0 && iPriority + 1 < oplistSub.Count)
				{
					//取得前后的值
					Operate opleft = oplistSub[iPriority - 1];
					Operate opRight = oplistSub[iPriority + 1];

					//结果存到临时结构里
					result.SetValue(opleft.GetValue() / opRight.GetValue());
				}
				else
				{
					result.SetValue(0);
				}

				//左右数据已经被计算 回收内存
				oplistSub.RemoveRange(iPriority - 1, 3);

				//将结果 放到对应pos
				oplistSub.Insert(iPriority -1, result);
			}
			else if (op.op == Expression.OpType.OT_SUM)//加法
			{
				Expression.OperateValueC result = new Expression.OperateValueC();

				if(iPriority -1 >=0 && iPriority + 1 < oplistSub.Count)
				{
					//取得前后的值
					Operate opleft = oplistSub[iPriority - 1];
					Operate opRight = oplistSub[iPriority + 1];

					//结果存到临时结构里
					result.SetValue(opleft.GetValue() + opRight.GetValue());
				}
				else
				{
					result.SetValue(0);
				}

				//左右数据已经被计算 回收内存
				oplistSub.RemoveRange(iPriority - 1, 3);

				//将结果 放到对应pos
				oplistSub.Insert(iPriority -1, result);
			}
			else if (op.op == Expression.OpType.OT_SUB)//减法
			{
				Expression.OperateValueC result = new Expression.OperateValueC();

				if(iPriority -1 >=0 && iPriority + 1 < oplistSub.Count)
				{
					//取得前后的值
					Operate opleft = oplistSub[iPriority - 1];
					Operate opRight = oplistSub[iPriority + 1];

					//结果存到临时结构里
					result.SetValue(opleft.GetValue() - opRight.GetValue());
				}
				else
				{
					result.SetValue(0);
				}

				//左右数据已经被计算 回收内存
				oplistSub.RemoveRange(iPriority - 1, 3);

				//将结果 放到对应pos
				oplistSub.Insert(iPriority -1, result);
			}
		}
		// An empty range skips the loop and returns a fresh constant holding 0.
		return pValue;
	}
}
