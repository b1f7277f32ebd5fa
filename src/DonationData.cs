/*
 * Copies one donation record's id, user id, message and current and total donated amounts out of a
 * JSON node with snake_case keys.
 */
using SimpleJSON;

public class DonationData
{
    public int id;
    public int userId;
    public string message;
    public int donatedCurrent;
    public int donatedTotal;

    public DonationData(JSONNode node)
    {
        id = node["id"].AsInt;
        userId = node["user_id"].AsInt;
        message = node["message"].Value;
        donatedCurrent = node["donated_current"].AsInt;
        donatedTotal = node["donated_total"].AsInt;
    }
}
