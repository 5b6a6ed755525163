/*
 * Pairs a key attribute with its value type and cast type; NeedsInterpolatable is false for the
 * Param, User and Sound value types and true for every other type.
 */
using System;



public class SsKeyAttrDesc
{
	public SsKeyAttrDesc(SsKeyAttr a, SsKeyValueType v, SsKeyCastType c)
	{
		Attr = a;
		ValueType = v;
		CastType = c;
	}
	
	public SsKeyAttr Attr { get; set;}
	public SsKeyValueType ValueType { get; set; }
	public SsKeyCastType CastType { get; set; }
	
	public bool NeedsInterpolatable
	{
		get { switch (this.ValueType)
		{	case SsKeyValueType.Param: return false;
			case SsKeyValueType.User:  return false;
			case SsKeyValueType.Sound: return false;
			default: return true;
		}}
	}
};
