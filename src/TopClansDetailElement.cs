/*
 * Shows one player's leaderboard row: name, clan, troops received, trophies and a one-based rank
 * with a place badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopClansDetailElement : MonoBehaviour
{
    public Text nameText;
    public Text clanText;
    public Text troopsText;
    public Text tropheysText;
    public Text numberText;
    public Image clanType;            // 1 - 3 place
    public Sprite[] typeBg;

    private static readonly Color32 top3NumberColor = new Color32(255, 235, 63, 255);
    private static readonly Color32 normalNumberColor = Color.white;

    public void Setup(PlayerLeaderboardData playerData, int id)
    {
        gameObject.SetActive(true);
        nameText.text = playerData.userName;
        clanText.text = playerData.clanName;
        troopsText.text = playerData.troopsReceived.ToString();
        tropheysText.text = playerData.trophies.ToString();
        numberText.text = (id + 1).ToString();
        // Rows 0 to 2 each use their own badge sprite and the gold number, and every other row
        // uses typeBg[3], so the array needs at least four sprites; for example id 4 shows rank 5
        // with typeBg[3].
        if (id < 3)
        {
            clanType.sprite = typeBg[id];
            numberText.color = top3NumberColor;
        }
        else
        {
            clanType.sprite = typeBg[3];
            numberText.color = normalNumberColor;
        }
        transform.localScale = new Vector3(1, 1, 1);
    }
}
