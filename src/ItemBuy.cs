/*
 * Holds one purchasable shop item: text fields, a decimal price, bundle and thumbnail URLs, the
 * loaded thumbnail texture and screen texts.
 */
using UnityEngine;

public class ItemBuy
{
	public string Category {get; set; }
	public string Name {get; set; }
	public string Description1 {get; set; }
	public string Description2 {get; set; }
	public string Description3 {get; set; }
	public decimal Price {get; set; }
	public string BundleURL {get; set; }
	public string ThumbURL {get; set; }
	public Texture2D Thumb {get; set; }
	public string IdentityWord {get; set; }
	public string[] screenText{get; set; }
}
