/*
 * Shows a player's Quaravel avatar on a RawImage. It starts from the empty-avatar texture and
 * replaces it when the asynchronous lookups succeed. UpdateUserAvatar maps a game user id to a
 * Quaravel id through the server, and then the manager loads the texture for that id.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuaravelUserAvatar : MonoBehaviour {

	[SerializeField] private RawImage _avatarPlase;

	public void UpdateUserAvatar(int userID)
	{		
		// Resets first, so the previous player's image isn't left showing while the lookup runs or
		// if it fails. A pid of -1 keeps the empty avatar, and a null texture keeps whatever is
		// shown.
		_avatarPlase.texture = 			BaseWindow.Instance.IconEmptyAvatar.texture;
        if (SingletonMonoBehaviour<QuaravelManager>.Instance != null && SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo != null)
        {
            SingletonMonoBehaviour<ClientServerManager>.Instance.GetQuaravelId(userID, pid =>
                {
                    if (pid != -1)
                    {
                        UpdateQuaravelAvatar(pid);
                    }
                });
        }
	}

    public void UpdateQuaravelAvatar(int userPID)
    {
        UpdateQuaravelAvatar(userPID.ToString());
    }

    public void UpdateQuaravelAvatar(string userPID)
    {
        SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserAvatarByID(userPID, txtur =>
            {
                if (txtur != null)
                {
                    _avatarPlase.texture = txtur;
                }
            });
    }

	public void SetDefaultAvatar()
	{
		_avatarPlase.texture =			BaseWindow.Instance.IconEmptyAvatar.texture;
	}
}
