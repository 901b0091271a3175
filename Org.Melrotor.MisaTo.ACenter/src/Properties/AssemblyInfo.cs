using System.Runtime.InteropServices;

// Read by Program.misato_code as the product code.
[assembly: Guid("6f1c2d7a-3b8e-4e51-9a0d-2c4b7e9f1a35")]
