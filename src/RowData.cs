/*
 * Serializable bundle of one row's UI references, so code can fill its texts, images, buttons and
 * duration bar together.
 */
using UnityEngine;

[System.Serializable]
public class RowData {

	public GameObject Row;
	public string ID;
	public UnityEngine.UI.Text Top;
	public UnityEngine.UI.Text Name;
	public UnityEngine.UI.Text Value;
	public UnityEngine.UI.Image Image;
	/// <summary>
	/// The P and N sets each pair a button with its own label and quantity.
	/// </summary>
	public UnityEngine.UI.Button PurchaseButtonP;
	public UnityEngine.UI.Text PurchaseValuePText;
	public int PurchaseQuantityP;
	public UnityEngine.UI.Button PurchaseButtonN;
	public UnityEngine.UI.Text PurchaseValueNText;
	public int PurchaseQuantityN;
	public UnityEngine.UI.Image PurchaseButtonIcon;

	public GameObject Requirements;
	public UnityEngine.UI.Text[] ReqAmounts;
	public UnityEngine.UI.Image[] ReqImages;

	public UnityEngine.UI.Text DurationCounter;
	public UnityEngine.UI.Image DurationGold;
	public GameObject DurationBar;
	public RectTransform DurationFill;

}
