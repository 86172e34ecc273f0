global using System.IO;
