/*
 * Button for one world on the map. Initialize labels the button, shows either the bought position
 * or the buy price, and sets its sprite from the map's list. Activate buys the world through the
 * menu manager when the button can still activate and enough world fragments are held, then slides
 * the button to the bought position.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class WorldButton : MenuButton
{
    public SpriteRenderer worldCaseSR;
    public Sprite worldSprite;
    public TextMeshPro priceText;
    public TextMeshPro worldText;
    public int worldIndex;
    public int price;
    public SpriteRenderer buttonSR;

    public void Initialize(int index)
    {



        worldIndex = index;


        if (index == 0)
        {
            worldText.text = "TUTORIAL";

        }
        else
        {
            worldText.text = "WORLD " + index.ToString();

        }



        if (MenuManager.Instance.allWorldsUnlocked)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, MenuManager.Instance.worldButtonBoughtZPosition, transform.localPosition.z);
        }
        else if(MenuManager.Instance.worldPossession[worldIndex] == 1)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, MenuManager.Instance.worldButtonBoughtZPosition, transform.localPosition.z);
            canActivate = false;

        }
        else
        {
            price = MenuManager.Instance.worlds[worldIndex].price;
            priceText.text ="BUY   " + price.ToString();

        }

        buttonSR.sprite = Map.Instance.worldButtonsSprites[worldIndex];
    }


    public override void Activate()
    {
        if (canActivate && MenuManager.Instance.worldFragments >= price)
        {
           
            MenuManager.Instance.BuyWorld(worldIndex);

            canActivate = false;
            transform.DOLocalMove(new Vector3(transform.localPosition.x, MenuManager.Instance.worldButtonBoughtZPosition, transform.localPosition.z), 0.5f);


        }


    }
}
