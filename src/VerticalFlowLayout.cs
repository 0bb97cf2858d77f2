/*
 * Stacks the active children of a RectTransform in one column, in hierarchy order, using alignment
 * flags, padding and spacing from the FlowLayout base. One helper places each child horizontally,
 * UpdateLayout chooses top, middle or bottom stacking, and SizeThatFits reports the column's
 * height.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VerticalFlowLayout : FlowLayout {

	/// <summary>
	/// Returns the local x of the child's pivot, measured from the parent's centre. For left
	/// alignment, a parent width of 200, a child width of 50 with pivot 0.5 and padding.left 10
	/// give -100+25+10 = -65, so the child's left edge sits at -90.
	/// </summary>
	private float HorizontalPositionForChild(RectTransform r) {
		RectTransform selfRT = (RectTransform)transform;
		if (isLeft) {
			return - selfRT.rect.width/2 + r.rect.width * r.pivot.x + padding.left;
		} else if (isCenter) {
			return (r.pivot.x - 0.5f) * r.rect.width;
		} else if (isRight) {
			return selfRT.rect.width/2 - r.rect.width * (1 - r.pivot.x) - padding.right;
		} else {
			return 0;
		}
	}

	private float CalculateRequiredHeight() {

		float totalHeight = 0;

		int activeChildCount = 0;

		foreach(RectTransform childRect in transform) {
			if (childRect.gameObject.activeInHierarchy) {
				totalHeight += childRect.rect.height;
				activeChildCount ++;
			}
		}

		// Heights 30 and 40 with spacing 5 give 75. Padding is not added, and with no active
		// children the result is -spacing.
		totalHeight += (activeChildCount -1)*spacing;

		return totalHeight;
	}

	public override Vector2 SizeThatFits(){
		Vector2 calcSize = ((RectTransform)transform).rect.size;
		calcSize.y = CalculateRequiredHeight();

		return calcSize;
	}

	protected override void UpdateLayout() {
		RectTransform selfRT = (RectTransform)transform;

		//Position the components
		if (isTop) {
			//Place the first child at the top and evaluate downwards
			float currentY = selfRT.rect.height/2 - padding.top;

			foreach(RectTransform childRT in transform) {
				if(childRT.gameObject.activeInHierarchy) {

					Rect childRect = childRT.rect;

					float posX = HorizontalPositionForChild(childRT);
					// Puts the child's top edge at currentY whatever its pivot. With parent height
					// 200, padding.top 10, child height 30 and pivot 0.5, the result is 90-15 =
					// 75.
					float posY = currentY - childRect.height * (1-childRT.pivot.y);

					childRT.localPosition = new Vector3(posX, posY);
					currentY -= childRect.height + spacing;
				}
			}
		} else if (isMiddle) {
			//Find the total height required for all the children and layout from middle out
			float halfHeight = CalculateRequiredHeight()/2;
			
			foreach(RectTransform childRT in transform) {
				if(childRT.gameObject.activeInHierarchy) {
					
					Rect childRect = childRT.rect;
					
					float posX = HorizontalPositionForChild(childRT);
					float posY = halfHeight - childRect.height * (1-childRT.pivot.y);
					
					childRT.localPosition = new Vector3(posX, posY);
					halfHeight -= childRect.height + spacing;
				}
			}			
		} else if (isBottom) {
			//Place the first child at the bottom and evaluate upwards
			float currentY = -selfRT.rect.height/2 + padding.bottom;
			
			foreach(RectTransform childRT in transform) {
				if(childRT.gameObject.activeInHierarchy) {
					
					Rect childRect = childRT.rect;
					
					float posX = HorizontalPositionForChild(childRT);
					float posY = currentY + (childRect.height * childRT.pivot.y);
					
					childRT.localPosition = new Vector3(posX, posY);
					currentY += childRect.height + spacing;
				}
			}
		}
	}
}
