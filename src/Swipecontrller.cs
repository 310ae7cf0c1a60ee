/*
 * Snaps a scrollbar-driven carousel to evenly spaced stops, one per child, and scales the stop
 * nearest the scroll value towards 1.2 and the others towards 0.8.
 */
using UnityEngine;

public class Swipecontrller : MonoBehaviour
{
    public GameObject Scrollbar;
    private float scroll_pos = 0;
    float[] pos;
    // Update is called once per frame
    void Update()
    {
        pos = new float[transform.childCount];
        // With 5 children, distance is 0.25 and the stops are 0, 0.25, 0.5, 0.75 and 1, each
        // owning a band of half a distance either side.
        float  distance =1f/(pos.Length-1f);
        for (int i = 0; i < pos.Length; i++)
        {
            pos[i]=distance * i;
        }
        // While the mouse or touch is held the value is only recorded; after release the scrollbar
        // eases 10% per frame toward the stop whose band holds that value.
        if (Input.GetMouseButton(0))
        {
            scroll_pos = Scrollbar.GetComponent<UnityEngine.UI.Scrollbar>().value;

        }
        else
        {
            for (int i = 0; i < pos.Length; i++)
            {
                if (scroll_pos < pos[i] + (distance/2) && scroll_pos > pos[i] - (distance / 2))
                {
                    Scrollbar.GetComponent<UnityEngine.UI.Scrollbar>().value = Mathf.Lerp(Scrollbar.GetComponent<UnityEngine.UI.Scrollbar>().value, pos[i], 0.1f);

                }

            }
        }

        // Scaling uses the value recorded at release, so the highlighted child matches the stop
        // being snapped to.
        for (int x = 0; x < pos.Length; x++)
        {
            if (scroll_pos < pos[x] + (distance / 2) && scroll_pos > pos[x] - (distance / 2))
            {
                transform.GetChild(x).localScale = Vector3.Lerp(transform.GetChild(x).localScale, new Vector3(1.2f, 1.2f, 1f), 0.1f);
                for(int y = 0; y < pos.Length; y++)
                {
                    if (y != x)
                    {
                        transform.GetChild(y).localScale = Vector3.Lerp(transform.GetChild(y).localScale, new Vector3(.8f, .8f, .8f), 0.1f);

                    }
                }
            }
        }
    }
}
