/*
 * Shows one match entry in a level list. updateUnlockedState switches between a locked badge
 * showing the star cost and the unlocked names and star slots. It then loads the saved star count
 * for this index.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMatchListItem : MonoBehaviour
{
    public int index;
    public Toggle toggle;
    public Text matchType;
    public Text fieldName;
    public Image lockImage;
    public GameObject[] stars;
    public Image[] grayStars;
    public bool unlockedState;

    int starCount;

    public void updateUnlockedState(bool unlocked, int unlockStarNum)
    {
        unlockedState = unlocked;
        lockImage.gameObject.SetActive(!unlocked);
        // The toggle stays interactable in both states, and unlockedState records which state
        // applies.
        toggle.interactable = true;
        Selected = false;

        if (unlocked)
        {
            fieldName.gameObject.SetActive(true);
            matchType.gameObject.SetActive(true);

            foreach (var item in grayStars)
            {
                item.gameObject.SetActive(true);
                item.color = Color.white;
            }
        }
        else
        {
            lockImage.transform.Find("Text").GetComponent<Text>().text = unlockStarNum.ToString();
            fieldName.gameObject.SetActive(false);
            matchType.gameObject.SetActive(false);

            foreach (var item in grayStars)
            {
                item.gameObject.SetActive(false);
            }
        }
        // The star count is set after both branches, so earned stars show whether or not the entry
        // is locked. It reads the entry for curBigLv at this item's index.
        StarCount = LocalDB.getSubLevelStar(XGlobal.curBigLv, index);
    }

    public bool Selected
    {
        set
        {
            if (value || !unlockedState)
            {
                matchType.color = Color.black;
                fieldName.color = Color.black;
            }
            else
            {
                matchType.color = Color.black;
                fieldName.color = Color.black;
            }
        }
    }

    public int StarCount
    {
        get { return starCount; }
        // Shows the first starCount of the three star objects. A value of 2 lights stars 0 and 1,
        // values above 3 light all three, and zero or negative values light none.
        set
        {
            starCount = value;
            stars[0].SetActive(starCount > 0);
            stars[1].SetActive(starCount > 1);
            stars[2].SetActive(starCount > 2);
        }

    }
}
