/*
 * Concrete answer type adding nothing to BasisAbklaerung; only its type differs.
 */
namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public class RaiAbklaerungMh : BasisAbklaerung
	{

	}
}
