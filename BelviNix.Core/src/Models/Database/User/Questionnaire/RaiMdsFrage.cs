/*
 * Concrete question type that adds nothing to BasisFrage beyond its type.
 */
namespace BelviNix.Core.Models.Database.User.Questionnaire
{
	public class RaiMdsFrage : BasisFrage
	{
        
	}
}
