/*
 * Answer subtype with no members of its own beyond BasisAbklaerung.
 */
namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public class RaiAbklaerungMds : BasisAbklaerung
	{

	}
}
