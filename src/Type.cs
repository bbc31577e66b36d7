/*
 * Builds one block type's rendering data: materials that share its texture but show different
 * damage-overlay cells, a sprite from that texture, and a toughness that grows with Index. The
 * constructor reads Game.TheGame's shader and damage texture, so that object must exist first.
 */
using UnityEngine;

[System.Serializable]
public class Type {

	public int Index;
	public Material[] Mats;
	public float Toughness;
	public Sprite TheSprite;

	public string PlayerName;
	public string ResourceName;

	public System.DateTime DiscoveryDate;

	// How Game.SetColors colours blocks of this type: 0 from Hue, Sat and Val; 1, 2 and 3 from
	// SubColors, with Variety as the spread.
	public int ColoringType;
	public float Hue;
	public float Sat;
	public float Val;
	public float Variety;
	public Color[] SubColors;
	// Types with a TailLength above 0 pulse: brighten, fade over TailLength seconds, then wait
	// TailCooldown seconds.
	public float TailLength;
	public float TailCooldown;

	public Type(int I) {

		PlayerName = string.Empty;
		ResourceName = string.Empty;

		Index = I;
		// The damage texture is a 3x3 grid: scale 1/3 shows one cell and the offset picks it. Mats
		// 0 to 2 are the bottom row from right to left, 3 to 5 the middle row, 6 to 8 the top row,
		// and 9 onward reuse cell 8.
		float adjustedUV = 1.0F / 3.0F;
		// 0-8 by damage; above them the special looks SetColors picks (11 crystal, 13 fire, 22-26 artifact, boost, oil).
		Mats = new Material[27];
		for (int i = 9; i < Mats.Length; i++) {
			Mats[i] = new Material(Game.TheGame.BlockShader);
			Mats[i].SetTextureOffset("_BlendTex",new Vector2(0,adjustedUV*2));
		}
		Mats[8] = new Material(Game.TheGame.BlockShader);
		Mats[8].SetTextureOffset("_BlendTex",new Vector2(0,adjustedUV*2));
		Mats[7] = new Material(Game.TheGame.BlockShader);
		Mats[7].SetTextureOffset("_BlendTex",new Vector2(adjustedUV,adjustedUV*2));
		Mats[6] = new Material(Game.TheGame.BlockShader);
		Mats[6].SetTextureOffset("_BlendTex",new Vector2(adjustedUV*2,adjustedUV*2));
		Mats[5] = new Material(Game.TheGame.BlockShader);
		Mats[5].SetTextureOffset("_BlendTex",new Vector2(0,adjustedUV));
		Mats[4] = new Material(Game.TheGame.BlockShader);
		Mats[4].SetTextureOffset("_BlendTex",new Vector2(adjustedUV,adjustedUV));
		Mats[3] = new Material(Game.TheGame.BlockShader);
		Mats[3].SetTextureOffset("_BlendTex",new Vector2(adjustedUV*2,adjustedUV));
		Mats[2] = new Material(Game.TheGame.BlockShader);
		Mats[2].SetTextureOffset("_BlendTex",new Vector2(0,0));
		Mats[1] = new Material(Game.TheGame.BlockShader);
		Mats[1].SetTextureOffset("_BlendTex",new Vector2(adjustedUV,0));
		Mats[0] = new Material(Game.TheGame.BlockShader);
		Mats[0].SetTextureOffset("_BlendTex",new Vector2(adjustedUV*2,0));
		for (int i = 0; i < Mats.Length; i++) {
			if( Index < 0 ) {
				Mats[i].SetTexture("_MainTex",Resources.Load( Index.ToString() ) as Texture );
			} else {
				// Non-negative indices wrap: with 10 types, Index 23 loads "3". Negative ones load
				// their own name, such as "-1".
				Mats[i].SetTexture("_MainTex",Resources.Load( (Index % Game.NumberOfTypes).ToString() ) as Texture );
			}
			Mats[i].SetTexture("_BlendTex",Game.TheGame.DamageTexture);
			Mats[i].SetTextureScale("_BlendTex", new Vector2(adjustedUV,adjustedUV) );
		}
		Texture2D theTexture = Mats[0].mainTexture as Texture2D;
		// Pivot at the bottom-left, one pixel per world unit.
		TheSprite = Sprite.Create(theTexture,new Rect(0,0,theTexture.width,theTexture.height),new Vector2(0,0),1.0f);
		



		if( Index < 0 ) {
			Toughness = 1;
		} else {
			// Example: with power 2 and scalar 1.5, Index 3 gives 4^2 × 1.5 = 24.
			Toughness = Mathf.Pow((Index + 1),Menus.Tune("TuneToughnessPower") )*Menus.Tune("TuneToughnessScalar");
		}

	}

}
