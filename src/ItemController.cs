using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shop entry that previews its item and shows its price.
/// </summary>
public class ItemController : MonoBehaviour
{
    /// <summary>
    /// Vector2: 
    ///     Longs Hair: 0: index_mat1 | 1: index_mat2
    ///     Scared: 2: index_mat
    ///     Costume: 3: index_mat
    /// </summary>
    public Vector2 index;
    public int price;

    [SerializeField] Text priceText;

    public void btnItemClicked()
    {
        // Sends this item's index pair to the parent shop to show the preview.
        GetComponentInParent<ShopController>().PreviewAtIndex(index);
    }

    public void OnSetPrice(int p)
    {
        price = p;
        priceText.text = price.ToString();
    }
}
