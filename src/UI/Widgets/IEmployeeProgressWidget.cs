using DG.Tweening;
using UnityEngine;
using Zaltanix.IdleMarket.Generators;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    /// <summary>
    /// Progress indicator that follows one employee of a generator while it produces.
    /// </summary>
    public interface IEmployeeProgressWidget
    {
        GeneratorView Generator { get; }

        int EmployeeIndex { get; }

        void AssociateWith(GeneratorView generator, int employeeIndex);

        void SetProgress(float value);

        Sequence Show(float duration = 0.2f);

        Sequence Hide(float duration = 0.2f);

        GameObject GetGameObject();
    }
}
