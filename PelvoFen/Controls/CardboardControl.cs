using PelvoFen.Models;

namespace PelvoFen.Controls
{
    /// <summary>
    /// One cardboard line of a container's bill of materials: the wood line's editor with the
    /// cardboard (DW) types and materials.
    /// </summary>
    public class CardboardControl : WoodControl
    {
        public CardboardControl(int buildQuantity, bool isReadOnly) : base(buildQuantity, isReadOnly, "DW")
        {
        }

        public Container.Bom Cardboard
        {
            get => Wood;
            set => Wood = value;
        }

        public RawMaterials Cardboards
        {
            get => Woods;
            set => Woods = value;
        }
    }
}
