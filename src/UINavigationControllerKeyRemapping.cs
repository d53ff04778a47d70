/*
 * Grid navigation where up/down changes the row but is cancelled when the target is hidden or not
 * interactable. Left/right keeps stepping the column until a visible, interactable element is
 * reached or every step is used.
 */
using UnityEngine;
using dorvino.code.game;

public class UINavigationControllerKeyRemapping : UIInventoryNavigationController
{
	protected override void UpdateUpDownIndex(string input)
	{
		// Kept so a cancelled vertical move leaves row and column unchanged.
		int lastYIndex = yIndex;
		int lastXIndex = xIndex;
		if(input == "MenuDown")
		{
			yIndex++;
		}
		else if(input == "MenuUp")
		{
			yIndex--;
		}


		yIndex = Mathf.Clamp(yIndex, 0, NumberOfLinesPerScreen - 1);
		
		int tmpIndex = yIndex * NumberOfItemsPerLine + xIndex;
		
		if(tmpIndex > UIElements.Count - 1)
		{
			xIndex--;
		}
		
		if(tmpIndex < 0)
		{
			xIndex++;
		}


		// Clamped so the lookup below stays inside the list; with 7 elements, a computed 8 becomes
		// 6.
		tmpIndex = Mathf.Clamp(tmpIndex, 0, UIElements.Count - 1);
		
		if(UIElements[tmpIndex].IsHidden || UIElements[tmpIndex].isInteractable == false)
		{
			yIndex = lastYIndex;
			xIndex = lastXIndex;
			return;
		}
		
		currentIndex = tmpIndex;
		
		ValidateIndex();

		if(UIElements[currentIndex].isInteractable == false)
		{
			UpdateLeftRightIndex("MenuRight");
		}
	}
	
	protected override void UpdateLeftRightIndex(string input)
	{
		int lastIndex = currentIndex;
		bool foundInteractable = false;
		for(int i = 0; !foundInteractable &&  i < UIElements.Count; i ++)
		{
			if(input == "MenuLeft")
			{
				xIndex--;
			}
			else if(input == "MenuRight")
			{
				xIndex++;
			}
			
			xIndex = Mathf.Clamp(xIndex, 0, NumberOfItemsPerLine - 1);
			
			int tmpIndex = yIndex * NumberOfItemsPerLine + xIndex;
			
			if(tmpIndex > UIElements.Count - 1)
			{
				
				xIndex--;
			}
			
			if(tmpIndex < 0)
			{
				xIndex++;
			}
			
			currentIndex = Mathf.Clamp(tmpIndex, 0, UIElements.Count - 1);
			
			ValidateIndex();
			
			foundInteractable = UIElements[currentIndex].isInteractable && !UIElements[currentIndex].IsHidden;
		}
		
		// No usable element was found after UIElements.Count steps, so the selection returns to
		// where the scan began.
		if(foundInteractable == false)
		{
			currentIndex = lastIndex;
			ValidateIndex();
		}
	}
}
