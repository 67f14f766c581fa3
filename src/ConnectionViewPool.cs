/*
 * Keeps every ConnectionView it has ever created and can look one up by tile and direction or hand
 * out a free one. A view counts as free only when it is inactive and fully transparent. Otherwise
 * a new instance is made from the prefab and added to the list, so the list never shrinks.
 */
using System.Collections.Generic;
using TapFramework.Utils.Behaviours;
using TapFramework.Utils.Math;
using UnityEngine;

public class ConnectionViewPool : Singleton<ConnectionViewPool>
{
    private List<ConnectionView> connectionViews;
    [SerializeField]
    private ConnectionView connectionViewPrefab;

    void Awake()
    {
        connectionViews = new List<ConnectionView>();
    }

    public static ConnectionView GetExistingConnectionView(int tileID, Point2D direction)
    {
        foreach (ConnectionView connectionView in Instance.connectionViews)
       {
           // Returns the first match and does not check active, so deactivated or faded views can
           // still match.
           if (connectionView.tileID == tileID && connectionView.direction == direction)
           {
                return connectionView;
           }
       }
       return null;
    }

    public static ConnectionView GetNewConnectionView(Transform parentTransform)
    {
        foreach (ConnectionView connectionView in Instance.connectionViews)
        {
            if (!connectionView.IsVisible && !connectionView.active)
            {
                return connectionView;
            }
        }
        // Only new instances take parentTransform; a reused view keeps its current parent.
        ConnectionView newConnectionView = Instantiate(Instance.connectionViewPrefab, parentTransform);
        Instance.connectionViews.Add(newConnectionView);
        return newConnectionView;    
    }
}
