/*
 * Declares an empty subview type that adds no members to its base.
 */
using SelviVio.Runtime.Core.Subviews;

namespace SelviVio.Runtime.Activities.Subviews.Voting
{
	public class VotingSubview : BaseSubview
	{
	}
}
