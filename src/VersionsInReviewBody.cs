/*
 * Serializable body with one string field, ios_in_review_version.
 */
using System;
using System;
using System;
using System;

[Serializable]
public class VersionsInReviewBody : BaseBody
{
	public string ios_in_review_version;
}
