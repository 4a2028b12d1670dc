/*
 * Question subtype with no members beyond those inherited from BasisFrage.
 */
namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public class RaiHwFrage : BasisFrage
	{
	}
}
