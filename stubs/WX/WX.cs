// Stand-in for the WX namespace: the project names it in a using and calls nothing of it.
namespace WX { }
