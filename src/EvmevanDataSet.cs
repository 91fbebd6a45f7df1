/// <summary>
/// The colouring books' Vuforia datasets. A member's name is both its book ID (BookData.bookID,
/// compared with ToString() by the help menus) and the part of its dataset XML path that
/// EvmevanManager.SetupDataSet matches: "QCAR/EvmevanData/DataSet/Evmevan" + name + ".xml". The
/// int value indexes CurrentBookButton.bookLogos. ColorAlive is the crayon-unlock dataset.
/// </summary>
public enum EvmevanDataSet
{
	NONE = 0,
	ColorAlive,
	EnchantedForest,
	OceanFriends
}
