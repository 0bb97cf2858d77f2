/*
 * Shows a point count as "N XP" and refreshes the text each time points is set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TallyLabel : MonoBehaviour
{
  long m_points;

  Text m_label;

  public long points
  {
    get { return m_points; }
    set
    {
      m_points = value;
      PointsUpdated();
    }
  }

  /// <summary>
  /// Fetched lazily, so setting points before Start still finds the Text component.
  /// </summary>
  Text label
  {
    get
    {
      if (m_label == null)
      {
        m_label = GetComponent<Text>();
      }
      
      return m_label;
    }
  }

  void Start()
  {
    PointsUpdated();
  }
  
  void PointsUpdated()
  {
    label.text = string.Format("{0} XP", points);
  }
}
