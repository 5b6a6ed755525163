/// <summary>
/// Contracts for attribute values that can be set, copied and tied to a key index.
/// </summary>
public interface SsAttrValue
{
	bool HasValue { get; }
	int RefKeyIndex { get; set; }

	void SetValue(object v);
}
public interface SsAttrValueInterface
{
	SsAttrValueInterface Clone();
}
