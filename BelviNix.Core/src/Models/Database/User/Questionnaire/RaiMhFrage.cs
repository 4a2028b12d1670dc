/*
 * Concrete question type; everything it stores comes from BasisFrage.
 */
namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public class RaiMhFrage : BasisFrage
	{
	}
}
