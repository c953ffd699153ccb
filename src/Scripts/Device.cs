/*
 * Holds static screen information for layout. Init sorts the height-to-width ratio into an
 * ASPECT_RATIO. screenPPI always returns PPI_IPAD. screenInchWide returns the iPhone width for
 * screen widths 320 and 640 and the iPad width for any other.
 */
using UnityEngine;

public class Device
{
	public static ASPECT_RATIO aspectRatio;


	public static int BASE_PPI = 326;

	// Based Inch using screen width 720x1280
	public static float   SCREEN_INCH_WIDE_IPHONE = 1.96319f;
	// Based Inch using screen width 720x1280
	public static float   SCREEN_INCH_WIDE_IPAD = 5.818181f;

	//http://www.paintcodeapp.com/blog/iphone-5-screen-details.html



	public static int  PPI_IPHONE = 163;
	public static int   PPI_IPHONE4 = 326;
	public static int   PPI_IPAD = 132;
	public static int	PPI_IPAD3 = 264;


	public static void Init()
	{
				// Height over width, so a portrait screen gives a ratio above 1; a landscape one
				// falls through to RATIO4_3.
				float ratio = (float)Screen.height / (float)Screen.width;
				Debug.LogWarning("Screen DPI:"+Screen.dpi);

				// Each case allows 0.01 either side: 1280x720 gives 1.7778, within 0.01 of 1.775,
				// so RATIO16_9; 1024x768 gives 1.333 and matches none, so RATIO4_3.
				if (Mathf.Abs(ratio - 1.5f) < 0.01f)
				{
						aspectRatio = ASPECT_RATIO.RATIO3_2;
				} else if (Mathf.Abs(ratio - 1.775f) < 0.01f) {
						aspectRatio = ASPECT_RATIO.RATIO16_9;
				} else if (Mathf.Abs(ratio - 1.706f) < 0.01f) {
						aspectRatio = ASPECT_RATIO.RATIO10_7;
				} else if (Mathf.Abs(ratio - 1.6f) < 0.01f) {
						aspectRatio = ASPECT_RATIO.RATIO16_10;
				} else if (Mathf.Abs(ratio - 1.666f) < 0.01f) {
						aspectRatio = ASPECT_RATIO.RATIO5_3;
				} else {
						aspectRatio = ASPECT_RATIO.RATIO4_3;
				}
				
				Utils.LogWarning(aspectRatio.ToString());

	}
	public static int screenPPI
	{
		get
		{
			return PPI_IPAD;
		}
	}

	public static float screenInchWide
	{
		get
		{
			switch(Screen.width)
			{
				case 320:
				case 640:
						return SCREEN_INCH_WIDE_IPHONE;
				default:
					return SCREEN_INCH_WIDE_IPAD;
			}

		}
	}	


}
