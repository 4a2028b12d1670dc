/*
 * Concrete answer type; all fields and behaviour come from BasisAbklaerung.
 */
namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public class RaiAbklaerungHw : BasisAbklaerung
	{

	}
}
