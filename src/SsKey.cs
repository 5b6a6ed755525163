/*
 * Enums list key interpolation methods, value cast types and each animatable part attribute; an
 * interface gives each keyframe a time, a curve, a value type and a value.
 */
using UnityEngine;

public enum SsInterpolationType
{
	None,
	Linear,
	Hermite,
	Bezier,
	Num
}
public enum SsKeyCastType
{
	Int,
	Float,
	Bool,
	Hex,
	Degree,
	Other,
	Num
}
public enum SsKeyAttr
{
	PosX,
	PosY,
	Angle,
	ScaleX,
	ScaleY,
	Trans,
	Prio,
	FlipH,
	FlipV,
	Hide,
	PartsCol,
	PartsPal,
	Vertex,
	User,
	Sound,
	ImageOffsetX,
	ImageOffsetY,
	ImageOffsetW,
	ImageOffsetH,
	OriginOffsetX,
	OriginOffsetY,
	Num
}

public interface SsKeyFrameInterface
{
	SsKeyValueType ValueType { get; set; }
	int Time { get; set; }
	SsCurveParams Curve { get; set; }
	object ObjectValue { get; set; }
	bool EqualsValue(SsKeyFrameInterface rhs);
}
