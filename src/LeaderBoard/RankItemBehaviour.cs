/*
 * Fills one leaderboard row from a PlayerInfo: a tile and an optional crown for the player's max
 * tile, a name, a grouped score and, when given, a rank. Places 1 to 3 get their own holder
 * sprite. Clear resets tile, rank text and holder to a loading look but leaves name and score
 * untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankItemBehaviour : MonoBehaviour{
    public PlayerInfo playerInfo;
    [Space]
    [Header("UI")]
    public Image imgTile;
    public Image imgCrown;
    public Text txtName;
    public Text txtRank;
    public Text txtSocre;
    public Image imgHolder;
    [Space]
    public Sprite sprHolder1;
    public Sprite sprHolder2;
    public Sprite sprHolder3;
    public Sprite sprHolder4;

    public void Clear() {
        imgTile.sprite = TileSpriteManager.Instance.GetTileSpriteByValue(2);
        imgTile.SetNativeSize();
        txtRank.text = string.Format("#{0}",GameTextManager.Instance.LoadTextFromId(TEXT_ID.LOADING));
        imgHolder.sprite = sprHolder4;
    }
    
    /// <summary>
    /// The default ranking of -1 skips the rank block and leaves the rank text and holder as they
    /// were, so callers can set up a row first and add the rank once it is known.
    /// </summary>
    public void Setup(PlayerInfo playerInfo, int ranking = -1) {
        this.playerInfo = playerInfo;
        imgTile.sprite = TileSpriteManager.Instance.GetTileSpriteByValue(playerInfo.maxTile);
        imgTile.SetNativeSize();

        imgCrown.sprite = TileSpriteManager.Instance.GetCrownSpriteByValue(playerInfo.maxTile);
        if (imgCrown.sprite == null) {
            imgCrown.gameObject.SetActive(false);
        } else {
            imgCrown.gameObject.SetActive(true);
            imgCrown.SetNativeSize();
        }

        // Empty names get a fresh random name on every Setup call; the local player's own id then
        // overrides any name with You.
        if (string.IsNullOrEmpty(playerInfo.userName)) {
            txtName.text = GameUtils.GetRandomName();
        } else {
            txtName.text = playerInfo.userName;
        }
        // Swedish number formatting with zero decimals groups thousands with a space, so 1234567
        // becomes 1 234 567.
        var ci = System.Globalization.CultureInfo.CreateSpecificCulture("sv-SE");
        ci.NumberFormat.NumberDecimalDigits = 0;
        txtSocre.text = playerInfo.highScore.ToString("N", ci);
        
        //Is player
        if(playerInfo.id == PlayerDataManagement.Instance.currentData.playerInfo.id){
            txtName.text = "You";
        }
        
        //Ranking
        if(ranking > 0){
            txtRank.text = string.Format("#{0}",ranking);
            switch (ranking)
            {
                case 1:
                    imgHolder.sprite = sprHolder1;
                    break;
                case 2:
                    imgHolder.sprite = sprHolder2;
                    break;
                case 3:
                    imgHolder.sprite = sprHolder3;
                    break;
                default:
                   imgHolder.sprite = sprHolder4;
                    break;
            }
        }
    }
}
