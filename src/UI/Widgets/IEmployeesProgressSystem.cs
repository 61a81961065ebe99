using Zaltanix.IdleMarket.Generators;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    /// <summary>
    /// Hands out and takes back the progress widgets of producing employees.
    /// </summary>
    public interface IEmployeesProgressSystem
    {
        void Initialize();

        IEmployeeProgressWidget Show(GeneratorView generator, int employeeIndex);

        void Hide(GeneratorView generator, int employeeIndex);

        /// <summary>
        /// Removes every widget at once, without animation.
        /// </summary>
        void HideAll();
    }
}
