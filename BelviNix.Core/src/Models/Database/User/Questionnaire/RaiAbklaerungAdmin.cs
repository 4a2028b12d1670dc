/*
 * Concrete answer type that adds nothing to BasisAbklaerung beyond its own type.
 */
namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public class RaiAbklaerungAdmin : BasisAbklaerung
	{

	}
}
