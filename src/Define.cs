/*
 * Enums for Ss animation data: scene and anime format versions, shader blend bits, inheritance,
 * color and material blend operations, sound key flags and a unified-shader switch.
 */
using System;

public enum SsSceneFormatVersion
{
	V300 = 196608,
	V315 = 201984,
	V320 = 204800,
	V332 = 209408
}
public enum SsAnimeFormatVersion
{
	V100 = 65648,
	V199 = 104704,
	V200 = 131072,
	V300 = 196608,
	V315 = 201984,
	V320 = 204800,
	V332 = 209408,
	V400 = 262144
}
/// <summary>
/// The bits split by mask: bits 0 to 3 (ColorMask) hold the color operation, bits 4 to 7
/// (AlphaMask) the alpha operation, and bit 8 the material color. For example, MixColor | MulAlpha
/// | MulMatColor = 1 + 32 + 256 = 289, which stays within Mask (511).
/// </summary>
[Flags]
public enum SsShaderType
{
	NonColor = 0,
	MixColor = 1,
	MulColor = 2,
	AddColor = 3,
	SubColor = 4,

	ColorMask = 15,
	AlphaShift = 4,
	NonAlpha = 0,
	MixAlpha = 16,
	MulAlpha = 32,
	AddAlpha = 48,
	SubAlpha = 64,
	AlphaMask = 240,
	MatColShift = 8,
	NonMatColor = 0,
	MulMatColor = 256,
	Mask = 511,

	Num = 50
}
public enum SsInheritanceType
{
	Parent,
	Self,
	Num
}
public enum SsColorBlendTarget
{
	None,
	Overall,
	Vertex,
	Num
}
public enum SsColorBlendOperation
{
	Non,
	Mix,
	Mul,
	Add,
	Sub,
	Num
}
public enum SsMaterialColorBlendOperation
{
	Non,
	Mul,
	Num
}
[Flags]
public enum SsSoundKeyFlags
{
	Note = 1,
	Volume = 2,
	UserData = 4
}

public enum UseUnifiedShaderEnum
{
	Default,
	Yes,
	No
}
