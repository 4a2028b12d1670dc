/*
 * Concrete question type; all columns and equality come from BasisFrage.
 */
namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public class RaiAdminFrage : BasisFrage
	{
	}
}
