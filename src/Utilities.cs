using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Utilities : MonoBehaviour
{

    // Add here any utilities functions
    public static void FindNodes<T>(Transform root, List<T> list, int maxDepth = -1)
    {
        // maxDepth counts levels below root. 1 means children only and 2 adds grandchildren. 0 or
        // -1 never reaches 0 after the decrement, so the search has no limit. Root itself is never
        // checked.
        if (root == null || list == null)
        {
            Debug.Log("Attempt to search null object. :(");
            return;
        }
        // Master recursion stop
        maxDepth--;
        // Perform our function
        foreach (Transform child in root)
        {
            if (child.gameObject.GetComponent<T>() != null)
                list.Add(child.GetComponent<T>());
            if (maxDepth != 0)
            {
                FindNodes<T>(child, list, maxDepth);
            }
        }
    }
    // used to compute the scale of the screen 
    public static Vector2 ScreenScale(GameObject canvasScaler)
    {
        if (canvasScaler)
        {
            // Reference size divided by screen size on each axis. A 1920 reference on a 960-wide
            // screen gives 2. Requires a CanvasScaler on the object.
            return new Vector2(canvasScaler.GetComponent<CanvasScaler>().referenceResolution.x / Screen.width,
                                canvasScaler.GetComponent<CanvasScaler>().referenceResolution.y / Screen.height);
        }
        else
        {
            return Vector2.one;
        }
    }
    //Tries to find child Transform by name
    public static Transform FindChildByName(Transform root, string name)
    {

        //If this transform is the one we are searching, return it
        foreach (Transform child in root)
        {
            // Depth-first search that checks each child's name before its subtree. The first match
            // in child order wins, and root's own name is not compared.
            if (child.name == name)
            {
                return child;
            }
            Transform result = FindChildByName(child, name);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }

}
