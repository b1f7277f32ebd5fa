/*
 * Prices and requests an upgrade of the row held by WallsMover. GetTotalPriceForUpgrade adds the
 * gold price from the level data at the current level of each wall still below its last level. It
 * stops at the first null slot and stores the sum in lastPrice. UpgradeRow sends a copy of the row
 * with that stored price, so the price must be computed first.
 */
using System.Collections.Generic;
using UnityEngine;

public class WallsUpgrader : MonoBehaviour {
    public int lastPrice = 0;
    public static WallsUpgrader Instance;

    #region Setup

    void Awake() {
        Instance = this;
    }

    #endregion

    #region Upgrade

    public int GetTotalPriceForUpgrade() {
        var walls = WallsMover.Instance.walls;
        int totalPrice = 0;
        for (int i = 0; i < walls.Length; ++i) {
            if (walls[i] == null) {
                lastPrice = totalPrice;
                return totalPrice;
            }

            var level = walls[i].level;
            if (level < walls[i].staticData.GetLastLevelData().level) {
                totalPrice += walls[i].staticData.GetLevelsData(level).buildingPriceGold;
            }
        }
        lastPrice = totalPrice;
        return totalPrice;
    }

    public void UpgradeRow(NetworkButton upgradeRowButton) {
        SingletonMonoBehaviour<ClientServerManager>.Instance.UpgradeWalls((Wall[])WallsMover.Instance.walls.Clone(),Instance.lastPrice, upgradeRowButton, (int errorId, List<Wall> walls) => {
            if (errorId == 0 && walls.Count > 0) {
                // On success, walls whose level differs from the first wall's last level finish
                // their upgrade, and selected walls restart their animation.
                var neededLevel = walls[0].staticData.GetLastLevelData().level;
                for (int i = 0; i < walls.Count; ++i) {
                    if (walls[i] == null) {
                        break;
                    }

                    if (walls[i].level != neededLevel)
                        walls[i].FinishUpgradingWallInRow();

                    if (walls[i].isSelectedWallInRow) {
                        walls[i].buildingVisuals.SetSelectedTexturesAnimation(true);
                    }

                }
            }
        });
    }
    #endregion
}
