using IndustryModel.Data;
using UnityEngine;

/// <summary>
/// Shows a company logo: its three parts as sprites, each in its colour from CompanyData.cols.
/// LogoGenerator builds on this to render the logo into a texture.
/// </summary>
public class CompanyLogo : MonoBehaviour
{
	public UISprite s1, s2, s3;

	public void SetLogo (Logo l)
	{
		s1.spriteName = l.part1;
		s2.spriteName = l.part2;
		s3.spriteName = l.part3;
		s1.color = CompanyData.cols [l.part1col];
		s2.color = CompanyData.cols [l.part2col];
		s3.color = CompanyData.cols [l.part3col];
	}
}
