// Encoder.cs imports RALRIRO.Protocol.A1.Domain, which holds no type; this declaration makes the namespace exist.
namespace RALRIRO.Protocol.A1.Domain { }
