using System.Runtime.InteropServices;

namespace VSLangProj {
    /// <summary>
    /// Embedded interop type: only the Path property is declared; the gap keeps it in the
    /// vtable slot after the seven members before it.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("35D6FB50-35B6-4c81-B91C-3930B0D95386")]
    public interface Reference {
        void _VtblGap1_7();
        string Path { [DispId(8)][return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
