/// <summary>
/// Serialized localisation settings of a slider; no field of it is read in code.
/// </summary>
[System.Serializable]
public class LocalizationData
{
}
