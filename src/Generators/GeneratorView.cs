/*
 * Adds per-employee production progress widgets to the base generator view through the injected
 * UISystem. StartProduction shows a widget and stores it by employee index. UpdateProductionStatus
 * pushes progress into the stored widget, and EndProduction hides it again.
 */
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Widgets;

namespace Zaltanix.IdleMarket.Generators
{

    public class GeneratorView : GeneratorViewBase
    {
        [Inject]
        protected UISystem UISystem { get; private set; }
        
        private const int MAX_EMPLOYEES = 16;
        /// <summary>
        /// One widget slot per employee index, so employeeIndex must be below 16; slots stay null
        /// for employees that never got a widget.
        /// </summary>
        private IEmployeeProgressWidget[] _progressWidget = new IEmployeeProgressWidget[MAX_EMPLOYEES];

        internal void CallCustomers(){
        }

        internal void NoCustomers(){
        }

        internal void StartProduction(int employeeIndex)
        {
            // The shooting gallery gets a widget for every employee, other shops only for employee
            // 0, and non-shop generators for every employee.
            if (_model.templateId == "SHOOTING_GALLERY") 
            {
                _progressWidget[employeeIndex] = UISystem.EmployeesProgressSystem.Show(this, employeeIndex);
            }
            else if(_model.isShop && employeeIndex == 0 || !_model.isShop)
            {
                _progressWidget[employeeIndex] = UISystem.EmployeesProgressSystem.Show(this, employeeIndex);
            }
        }

        internal void UpdateProductionStatus(int employeeIndex,float progress) {
            if (_model.templateId == "SHOOTING_GALLERY") 
            {
                if (_progressWidget[employeeIndex] != null)
                {
                    _progressWidget[employeeIndex].SetProgress(progress);
                }
            }
            else if(_model.isShop && employeeIndex == 0 || !_model.isShop)
            {
                if (_progressWidget[employeeIndex] != null)
                {
                    _progressWidget[employeeIndex].SetProgress(progress);
                }
            }
        }

        internal void EndProduction(int employeeIndex) 
        {
            // Hides without checking the generator kind, so this also runs for indices that never
            // showed a widget.
            UISystem.EmployeesProgressSystem.Hide(this, employeeIndex);
        }

    }
}
