// Stand-in for the SpriteStudio player's key-frame curve parameters (the enums and the
// interpolation that use it are in src: SsKey.cs, SsInterpolation.cs).
public class SsCurveParams
{
	public SsInterpolationType Type;
	public float StartT;
	public float StartV;
	public float EndT;
	public float EndV;

	public bool IsNone { get { return Type == SsInterpolationType.None; } }
}
