/// <summary>
/// Enums classify source objects and parts, alpha blend operations, play directions including round
/// trips, and the kinds of key values.
/// </summary>
public enum SsSourceObjectType
{
	Anim,
	Root,
	Null,
	Num
}

public enum SsPartType
{
	Normal,
	Root,
	Null,
	Bound,
	Sound,
	Num
}

public enum SsAlphaBlendOperation
{
	Non,
	Mix,
	Mul,
	Add,
	Sub,
	Num
}

public enum SsAnimePlayDirection
{
	Forward,
	Reverse,
	RoundTrip,
	ReverseRoundTrip
}

public enum SsKeyValueType
{
	Data,
	Param,
	Point,
	Palette,
	Color,
	Vertex,
	User,
	Sound,
	Num
}
