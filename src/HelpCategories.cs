/*
 * Help category whose HelpsOrderById property returns its helps, sorted by id.
 */
using System.Collections.Generic;

public class HelpCategories : BaseHelpCategories
{
	public List<Helps> HelpsOrderById
	{
		get
		{
			return HelpsPeer.RetrieveByHelpCategorieIdOrderById(Id());
		}
	}
}
