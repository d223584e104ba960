/*
 * At 2x UI scale, swaps this object's Image sprite and Button pressed and disabled sprites for
 * same-named "@2x" sprites from the UI kit; any sprite without a match stays unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoRetina : MonoBehaviour
{
    void Start()
    {

	    if(UIManager.scale == 2f)
	    {
		    Image image = gameObject.GetComponent<Image>();
		    if(image != null)
		    {
			    if(image.sprite != null)
			    {
				    Sprite img = UIManager.instance.GetImageByName(image.sprite.name + "@2x", UIManager.instance.uiKitImages);
				    if(img != null)
				    {
					    // The type is saved and reapplied around the sprite swap so the image
					    // keeps its previous type.
					    Image.Type type = image.type;
					    image.sprite = img;
					    image.type = type;
				    }
			    }
			    
		    }

		    Button button = gameObject.GetComponent<Button>();
		    if(button != null)
		    {
			    // SpriteState is a struct, so this copy is edited and assigned back to the button
			    // at the end.
			    SpriteState sprStates = button.spriteState;
			    if(sprStates.pressedSprite != null)
			    {
				    Sprite img = UIManager.instance.GetImageByName(sprStates.pressedSprite.name + "@2x", UIManager.instance.uiKitImages);
				    if(img != null)
				    {
					    sprStates.pressedSprite = img;
				    }
			    }
			    if(sprStates.disabledSprite != null)
			    {
				    Sprite img = UIManager.instance.GetImageByName(sprStates.disabledSprite.name + "@2x", UIManager.instance.uiKitImages);
				    if(img != null)
				    {
					    sprStates.disabledSprite = img;
				    }
			    }
			    button.spriteState = sprStates;
		    }
	    }
    }
}
