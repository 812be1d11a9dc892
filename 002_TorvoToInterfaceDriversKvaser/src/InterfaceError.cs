// A read or library error of the Kvaser driver is the canlib status itself, number unchanged, so
// KvaserException.InnerMessage finds the library's text for it.
global using InterfaceError = canlibCLSNET.Canlib.canStatus;
