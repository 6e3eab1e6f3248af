namespace AdColony
{

	/// <summary>Represents the gender field of AdMetadata</summary>
	public enum AdMetadataGenderType
	{
		/// <summary>
		/// Unknown is first, so it is the value a field of this type gets by default.
		/// </summary>
		Unknown,
		Male,
		Female
	}

	/// <summary>Represents the educationLevel field of AdMetadata</summary>
	public enum AdMetadataEducationLevelType
	{
		Unknown,
		GradeSchool,
		SomeHighSchool,
		HighSchool,
		SomeCollege,
		AssociateDegree,
		BachelorDegree,
		GraduateDegree
	}

	/// <summary>Represents the maritalStatus field of AdMetadata</summary>
	public enum AdMetadataMaritalStatusType
	{
		Unknown,
		Single,
		Married,
	}

}
