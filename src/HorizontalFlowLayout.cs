/*
 * Lays out active children in one row, left to right, in the container's local space, whose origin
 * is its center. The starting x depends on the FlowLayout alignment flags. Each child is shifted
 * by its pivot so that its left edge sits at the running x. Vertical position follows the top,
 * middle and bottom flags, and SizeThatFits reports the row width.
 */
using UnityEngine;
using UnityEngine.UI;
using GameExtensions;

[ExecuteInEditMode]
public class HorizontalFlowLayout : FlowLayout
{
  float VerticalPositionForChild(RectTransform r)
  {
    var containerRect = (transform as RectTransform);
    
    if (isTop)
    {
      // Half the container height minus the part of the child above its pivot, minus top padding:
      // container 100, child 20, pivot 0.5 and padding 5 give 50 - 10 - 5 = 35.
      return ((containerRect.rect.height / 2) - r.rect.height * (1 - r.pivot.y)) - padding.top;
    }
    else if (isMiddle)
    {
      // Puts the child's center on the container's middle: with pivot 0.5 this returns 0.
      return (r.pivot.y - 0.5f) * r.rect.height;
    }
    else if (isBottom)
    {
      return (-containerRect.rect.height / 2) + r.rect.height * r.pivot.y + padding.bottom;
    }
    else
    {
      return 0;
    }
  }

  float CalculateInitialStartingX()
  {
    var containerRect = (transform as RectTransform);
    
    if (isLeft)
    {
      return -containerRect.rect.width / 2 + padding.left;
    }
    else if (isCenter)
    {
      // The required width already includes both paddings, so the row is centered as a whole.
      return -CalculateRequiredWidth() / 2 + padding.left;
    }
    else
    {
      // The padding is part of the required width, so the content block ends padding.right from the edge.
      return (containerRect.rect.width / 2) - CalculateRequiredWidth() + padding.left;
    }
  }
  
  float CalculateRequiredWidth()
  {
    var totalWidth = 0f;
    var activeChildCount = 0;

    foreach (RectTransform t in transform)
    {
      if (t.gameObject.activeInHierarchy)
      {
        // Uses scaled widths and skips inactive children, the same way UpdateLayout does.
        totalWidth += t.rect.width * t.localScale.x;
        activeChildCount++;
      }
    }

    // Adds one gap between each pair of children: widths 40 and 60, spacing 10 and padding 5+5
    // give 120. With no active children this term is negative.
    totalWidth += (activeChildCount - 1) * spacing;
    totalWidth += padding.left + padding.right;

    return totalWidth;
  }

  public override Vector2 SizeThatFits()
  {
    var containerRect = (transform as RectTransform);
    
    var size = containerRect.rect.size;
    
    size.x = CalculateRequiredWidth();
    
    return size;
  }
  
  protected override void UpdateLayout()
  {
    var nextX = CalculateInitialStartingX();
    
    foreach (RectTransform t in transform)
    {
      if (t.gameObject.activeInHierarchy)
      {
        var width = t.rect.width * t.localScale.x;
        // localPosition places the pivot, so offsetting by width * pivot.x puts the left edge at
        // nextX.
        var x = nextX + width * t.pivot.x;
        var y = VerticalPositionForChild(t);
        
        t.localPosition = new Vector3(x, y);
        
        nextX += width + spacing;
      }
    }
  }
}
