/// <summary>
/// Category of a treasure-shop card; its number picks the title key "Cons.71" + n. No value is
/// named in the code.
/// </summary>
public enum ENotPaidCategory
{
}
