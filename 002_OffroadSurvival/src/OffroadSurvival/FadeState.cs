/*
 * An internal three-way fade state: Show, Hide or None.
 */
namespace OffroadSurvival
{
	enum FadeState
	{
    	Show,
    	Hide,
    	None
	}
}
