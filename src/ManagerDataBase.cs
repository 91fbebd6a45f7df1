/// <summary>
/// DataBase fixed to ConfigurationBase and ApplicationManager; adds only a protected constructor.
/// </summary>
public abstract class ManagerDataBase : DataBase<ConfigurationBase, ApplicationManager>
{
	protected ManagerDataBase() {}
}
