/*
 * Binds one shared PremiumResearchesBackup instance in the Zenject container for injection.
 */
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch
{
    public class DiPremiumResearchesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<PremiumResearchesBackup>().AsSingle();
        }
    }
}
