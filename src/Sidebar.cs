/*
 * Passes the sidebar's opened and closed calls on to the SidebarController on the same object,
 * which Start finds.
 */
using UnityEngine;


public class Sidebar : MonoBehaviour
{


	private SidebarController	sidebarController;


	void Start()
	{
		sidebarController = GetComponent<SidebarController>();
	}

    public void SidebarClosed()
    {
        sidebarController.SidebarClosed();
    }

    public void SidebarOpened()
    {
        sidebarController.SidebarOpened();
    }
}
