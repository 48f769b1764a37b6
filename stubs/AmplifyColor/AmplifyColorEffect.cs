// Stand-in for Amplify Color (Amplify Creations' colour grading effect): nothing is rendered here;
// the effect keeps its lookup texture.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
	public Texture LutTexture;
}
